using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.DependencyInjection;
using System;

namespace Lumia.AppTk.Framework.MVVM
{
    internal static class ViewModelFactory
    {
        public static object CreateViewModel(Type viewModelType)
        {
            Check.ArgumentNotNull(viewModelType);

            // The view model type needs a public parameterless constructor.
            object viewModel = Activator.CreateInstance(viewModelType);
            Check.Postcondition(viewModel != null, "viewModel should not be null");

            // Imports are filled after construction, so the view model constructor cannot use them
            // yet.
            DependencyInjector.InjectDependencies(viewModel);

            return viewModel;
        }
    }
}
