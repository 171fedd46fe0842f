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
    /// Base class for XAML based pages. Handles creation of the ViewModel based on registered PageExport.
    /// Intercepts navigation activities if the DataContext implements the INavigationAware interface.
    /// Handle back key presses for the page if the DataContext implements IBackKeyAware interface.
    /// </summary>
    public abstract class PageBase : Windows.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// This class should never be instantiated directly, but inherited.
        /// </summary>
        protected PageBase()
        {
            // The designer skips view model creation, so a page can render without the registry or
            // factories being set up.
            if (!DesignMode.DesignModeEnabled)
                this.InitializeViewModel();
        }

        /// <summary>
        /// Called when the Page is about to be the active page.
        /// </summary>
        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The handler is removed in OnNavigatedFrom, so only the active page reacts to the
            // back key.
            Windows.Phone.UI.Input.HardwareButtons.BackPressed += OnBackKeyPress;

            if (DataContext != null)
            {
                Type navigationAware = DataContext.GetType().GetImplementedGenericType(typeof(INavigationAware<>));

                if (navigationAware != null)
                {
                    object arg = null;
                    // A nested generic argument means NavigatedToContext<T>, whose T carries
                    // serialized navigation arguments.
                    Type genericArg = navigationAware.GenericTypeArguments[0];
                    if (genericArg.GetTypeInfo().IsGenericType)
                    {
                        // INavigationAware<NavigatedToContext<T>>
                        Type typeOfArgument = genericArg.GenericTypeArguments[0];
                        object arguments = Activator.CreateInstance(typeOfArgument);
                        // The parameter must be a string here. A navigation made without arguments
                        // passes a null parameter, and the arguments then keep their defaults.
                        string parameter = e.Parameter as string;
                        if (parameter != null)
                            arguments.DeserializeFromUriString(parameter.Trim());

                        // Activator resolves the (NavigationMode, TArguments) constructor of
                        // NavigatedToContext<T>.
                        arg = Activator.CreateInstance(genericArg, e.NavigationMode, arguments);
                    }
                    else
                    {
                        // INavigationAware<NavigatedToContext>
                        arg = new NavigatedToContext(e.NavigationMode);
                    }

                    // GetDeclaredMethod looks up the method on the closed interface type. The
                    // method name must match the interface member exactly.
                    MethodInfo method = navigationAware.GetTypeInfo().GetDeclaredMethod("NavigatedTo");
                    method.Invoke(this.DataContext, new object[]
                    {
                        arg
                    });
                }
            }
        }

        /// <summary>
        /// Called when navigation is being aborted.
        /// </summary>
        protected override void OnNavigatingFrom(Windows.UI.Xaml.Navigation.NavigatingCancelEventArgs e)
        {
            // The view model is notified before the base class handles the event.
            if (this.DataContext != null)
            {
                Type navigationAware = this.DataContext.GetType().GetImplementedGenericType(typeof(INavigationAware<>));

                if (navigationAware != null)
                {
                    MethodInfo method = navigationAware.GetTypeInfo().GetDeclaredMethod("NavigatingFrom");
                    method.Invoke(this.DataContext, new object[]
                    {
                        e.NavigationMode
                    });
                }
            }

            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Called when the Page is no longer the active page.
        /// </summary>
        protected sealed override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Unsubscribing first means a page that is left never handles later back presses.
            Windows.Phone.UI.Input.HardwareButtons.BackPressed -= OnBackKeyPress;

            if (this.DataContext != null)
            {
                Type navigationAware = this.DataContext.GetType().GetImplementedGenericType(typeof(INavigationAware<>));

                if (navigationAware != null)
                {
                    MethodInfo method = navigationAware.GetTypeInfo().GetDeclaredMethod("NavigatedFrom");
                    method.Invoke(this.DataContext, new object[]
                    {
                        e.NavigationMode
                    });
                }
            }
            base.OnNavigatedFrom(e);
        }

        private void OnBackKeyPress(object sender, BackPressedEventArgs e)
        {
            if (!e.Handled)
            {
                // The view model takes over the back key entirely, and the frame does not navigate
                // back on its own.
                if (this.DataContext is IBackKeyAware)
                {
                    e.Handled = true;
                    IBackKeyAware backKeyAware = this.DataContext as IBackKeyAware;
                    backKeyAware.BackKeyPressed();
                }
                else if (this.Frame.CanGoBack)
                {//else if so that not both the following is run
                    // Marking the press as handled stops the platform from closing the app.
                    e.Handled = true;
                    this.Frame.GoBack();
                }
            }
        }

        /// <summary>
        /// This runs from the constructor, so a missing PageExport attribute makes creating the
        /// page throw.
        /// </summary>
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

            // PageExport allows multiple instances, but only the first attribute found is used.
            foreach (Attribute attr in attributes)
            {
                if (attr is PageExportAttribute)
                {
                    return ((PageExportAttribute)attr).ViewModelType;
                }
            }
            return null;
        }
    }
}
