using System;
using Lumia.AppTk.UserControls;
using Lumia.Tests.Hosting;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace Lumia.Tests.AppTk
{
    public sealed class SelectorApp : Application
    {
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            var page = new Page();
            // Four items, named so the test can find the selector.
            page.Content = new StackPanel { Children = { new ItemSelector { Name = "Selector", ItemCount = 4, Height = 48 } } };
            Window.Current.Content = page;
        }
    }

    [Collection("UI")]
    public class ItemSelectorTests
    {
        [Fact]
        public void ItemsCountedByTheProperty_SelectWithinTheirBounds_AndADisabledOneCountsAsSelected()
        {
            var selector = new ItemSelector();
            // The count is set through the dependency property rather than ItemCount.
            selector.SetValue(ItemSelector.ItemsCountProperty, 4);
            int changed = -1;
            selector.OnItemStateChanged += (s, e) => changed = e.Number;

            selector.SetSelected(3, true);
            Assert.True(selector.IsSelected(3));
            Assert.Equal(3, changed);
            // With four items the indices run 0 to 3. Index 4 answers false rather than throwing.
            Assert.False(selector.IsSelected(4));
            Assert.False(selector.IsSelected(1));
            selector.SetEnabled(1, false);
            // Disabling an item makes it report as selected.
            Assert.True(selector.IsSelected(1));
            // Any exception type satisfies this check.
            Assert.ThrowsAny<Exception>(() => selector.ItemCount = 1);
        }

        [Fact]
        public void ADraggedThumbSnapsToTheNearestItem()
        {
            using (var app = new HostedApp(() => new SelectorApp()))
            {
                var selector = app.OnUi(() => (ItemSelector)((Page)Window.Current.Content).FindName("Selector"));
                double ended = -1;
                app.OnUi(() => { selector.OnValueChangeEnded += (s, e) => ended = e.NewValue; return 0; });

                // Sixty px snaps back to item 0 and 100 px reaches item 1, so the snap boundary
                // lies between them.
                app.Send("drag SliderElement 60 0");
                Assert.Equal(0, ended);
                app.Send("drag SliderElement 100 0");
                Assert.Equal(1, ended);
                Assert.Equal(1, app.OnUi(() => selector.Value));
            }
        }
    }
}
