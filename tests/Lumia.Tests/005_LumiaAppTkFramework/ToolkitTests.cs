using System;
using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.DependencyInjection;
using Lumia.AppTk.Framework.MVVM;
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Lumia.Tests.Hosting;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Xunit;

namespace Lumia.Tests.AppTk
{
    public interface IGreeter
    {
    }

    public sealed class Greeter : IGreeter
    {
    }

    /// <summary>
    /// Records its navigation context and counts back presses, which the back-key test reads.
    /// </summary>
    public sealed class GreetingViewModel : IBackKeyAware, INavigationAware<NavigatedToContext<GreetingViewModel.Arguments>>
    {
        public class Arguments
        {
            public string Name { get; set; }

            public int Count { get; set; }
        }

        /// <summary>
        /// Filled by DependencyInjector.InjectDependencies from the registered factory.
        /// </summary>
        [Import]
        public IGreeter Greeter { get; set; }

        /// <summary>
        /// Set only in NavigatedTo, so it stays null until a navigation reaches this model.
        /// </summary>
        public NavigatedToContext<Arguments> Context { get; private set; }

        public int BackPresses { get; private set; }

        public void NavigatedTo(NavigatedToContext<Arguments> context)
        {
            Context = context;
        }

        public void NavigatingFrom(NavigationMode navigationMode)
        {
        }

        public void NavigatedFrom(NavigationMode navigationMode)
        {
        }

        public void BackKeyPressed()
        {
            BackPresses++;
        }
    }

    public sealed class PlainViewModel : INavigationAware<NavigatedToContext>
    {
        /// <summary>
        /// Null until the model is navigated away from.
        /// </summary>
        public NavigationMode? LeftWith { get; private set; }

        public void NavigatedTo(NavigatedToContext context)
        {
        }

        public void NavigatingFrom(NavigationMode navigationMode)
        {
        }

        public void NavigatedFrom(NavigationMode navigationMode)
        {
            LeftWith = navigationMode;
        }
    }

    /// <summary>
    /// Ties the page to its view model. Navigating to typeof(GreetingViewModel) builds this page
    /// with that model as its DataContext.
    /// </summary>
    [PageExport(typeof(GreetingViewModel))]
    public sealed class GreetingPage : PageBase
    {
    }

    [PageExport(typeof(PlainViewModel))]
    public sealed class PlainPage : PageBase
    {
    }

    /// <summary>
    /// Has no PageExport, so constructing it throws.
    /// </summary>
    public sealed class UnexportedPage : PageBase
    {
    }

    public sealed class ToolkitTestApp : Application
    {
        private readonly bool m_withFrame;

        public ToolkitTestApp(bool withFrame)
        {
            m_withFrame = withFrame;
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // Without a frame the window content is null, which makes NavigationManager calls
            // throw.
            Window.Current.Content = m_withFrame ? new Frame() : null;
        }
    }

    [Collection("UI")]
    public class ToolkitTests
    {
        [Fact]
        public void ImportsAreInjectedWithANewInstanceEachTime_AndAMissingFactoryThrows()
        {
            // Registrations live in a state that is disposed at the end of the block.
            using (DependencyInjector.CreateState())
            {
                DependencyInjector.RegisterFactory<IGreeter, Greeter>();
                var model = new GreetingViewModel();
                DependencyInjector.InjectDependencies(model);
                Assert.IsType<Greeter>(model.Greeter);
                // Each GetInstance builds a fresh object, so the two calls are never the same
                // instance.
                Assert.NotSame(DependencyInjector.GetInstance<IGreeter>(), DependencyInjector.GetInstance<IGreeter>());

                DependencyInjector.UnregisterFactory<IGreeter>();
                // With the factory gone, an [Import] property has nothing to be filled from.
                Assert.Throws<InvalidOperationException>(() => DependencyInjector.InjectDependencies(new GreetingViewModel()));
            }
        }

        [Fact]
        public void NavigationMakesThePageWithItsViewModel_AndHandsTheArgumentsOver()
        {
            using (DependencyInjector.CreateState())
            using (var app = new HostedApp(() => new ToolkitTestApp(true)))
            {
                DependencyInjector.RegisterFactory<IGreeter, Greeter>();
                var model = app.OnUi(() =>
                {
                    // The space and '=' in the name check that the arguments arrive unchanged.
                    new NavigationManager().NavigateTo(typeof(GreetingViewModel), new GreetingViewModel.Arguments { Name = "a b=c", Count = 3 });
                    return (GreetingViewModel)((Page)((Frame)Window.Current.Content).Content).DataContext;
                });

                Assert.IsType<Greeter>(model.Greeter);
                Assert.Equal(NavigationMode.New, model.Context.NavigationMode);
                Assert.Equal("a b=c", model.Context.Arguments.Name);
                Assert.Equal(3, model.Context.Arguments.Count);
            }
        }

        [Fact]
        public void TheBackKeyGoesToABackKeyAwareViewModel_ElseBackInTheFrame()
        {
            using (DependencyInjector.CreateState())
            using (var app = new HostedApp(() => new ToolkitTestApp(true)))
            {
                DependencyInjector.RegisterFactory<IGreeter, Greeter>();
                var plain = app.OnUi(() =>
                {
                    var navigation = new NavigationManager();
                    navigation.NavigateTo(typeof(GreetingViewModel), new GreetingViewModel.Arguments { Name = "x" });
                    navigation.NavigateTo(typeof(PlainViewModel));
                    return (PlainViewModel)((Page)((Frame)Window.Current.Content).Content).DataContext;
                });

                // PlainViewModel is not back-key aware, so the frame goes back and the plain model
                // sees NavigationMode.Back.
                Assert.Equal("back: handled by the app", app.Send("key back"));
                Assert.Equal(NavigationMode.Back, plain.LeftWith);
                var greeting = app.OnUi(() => ((Page)((Frame)Window.Current.Content).Content).DataContext as GreetingViewModel);
                Assert.Equal("x", greeting.Context.Arguments.Name);

                // Now the greeting model is back-key aware and takes the press itself. The frame
                // stays put with no page left behind it.
                Assert.Equal("back: handled by the app", app.Send("key back"));
                Assert.Equal(1, greeting.BackPresses);
                Assert.False(app.OnUi(() => new NavigationManager().CanGoBack));
            }
        }

        [Fact]
        public void NavigatingOutsideAFrame_OrMakingAPageWithoutAViewModel_Throws()
        {
            // Needs no app or frame: the page's own constructor throws.
            Assert.Throws<InvalidOperationException>(() => new UnexportedPage());
            using (var app = new HostedApp(() => new ToolkitTestApp(false)))
            {
                Assert.Throws<InvalidOperationException>(() => app.OnUi<int>(() => { new NavigationManager().GoBack(); return 0; }));
                Assert.Throws<InvalidOperationException>(() => app.OnUi<int>(() => { new NavigationManager().NavigateTo(typeof(PlainViewModel)); return 0; }));
            }
        }

        [Fact]
        public void ARelayCommandRunsWhileItsConditionHolds()
        {
            bool busy = false;
            int runs = 0;
            // The condition is read on every CanExecute, so changing busy takes effect without a
            // notification.
            var command = new RelayCommand(() => runs++, () => !busy);
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            busy = true;
            Assert.False(command.CanExecute(null));
            Assert.Equal(1, runs);
        }
    }
}
