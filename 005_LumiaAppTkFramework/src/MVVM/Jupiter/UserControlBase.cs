using Lumia.AppTk.Framework.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using Lumia.AppTk.Framework.Reflection;
using Windows.ApplicationModel;
using Windows.Phone.UI.Input;

namespace Lumia.AppTk.Framework.MVVM.Jupiter
{
    /// <summary>
    /// Base class for XAML based user controls. Handles creation of the ViewModel based on registered PageExport.
    /// </summary>
    public class UserControlBase : Windows.UI.Xaml.Controls.UserControl
    {
        /// <summary>
        /// This class should never be instantiated directly, but inherited.
        /// </summary>
        protected UserControlBase()
        {
            // Designer instances skip view model creation, so they run without registered
            // factories.
            if (!DesignMode.DesignModeEnabled) this.InitializeViewModel();
        }

        private void InitializeViewModel()
        {
            Type viewModelType = GetViewModelType();
            if (viewModelType == null)
                throw new InvalidOperationException("No valid view model registered for " + this.GetType().ToString());

            object viewModel = ViewModelFactory.CreateViewModel(viewModelType);

            this.DataContext = viewModel;
        }

        private Type GetViewModelType()
        {
            IEnumerable<Attribute> attributes = this.GetType().GetTypeInfo()
                                            .GetCustomAttributes<Attribute>(true);

            foreach (Attribute attr in attributes)
            {
                if (attr is PageExportAttribute)
                {
                    // With several PageExport attributes, the first one returned decides the view
                    // model.
                    return ((PageExportAttribute)attr).ViewModelType;
                }
            }
            return null;
        }
    }
}
