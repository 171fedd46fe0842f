using System.Threading.Tasks;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Shapes;

namespace Lumia.CameraApp.Utils
{
    public static class MemoryProfiler
    {
        /// <summary>
        /// The volatile fields let Stop on another thread end the loop, and let the Peak value be
        /// read from elsewhere.
        /// </summary>
        public static volatile bool IsRunning;
        public static volatile int Peak;
        static Grid root = null;
        static TextBlock label = null;
        static Rectangle rect = null;

        /// <summary>
        /// This is async void, so callers cannot await it and it returns at the first await; the
        /// loop keeps running until Stop sets IsRunning to false.
        /// </summary>
        public static async void RunAsync(Grid layoutRoot)
        {
            IsRunning = true;

            root = layoutRoot;
            // When the grid is null, the numbers are still sampled and the peak is still tracked,
            // but nothing is shown.
            if (root != null)
            {
                label = new TextBlock();
                label.VerticalAlignment = VerticalAlignment.Top;
                label.HorizontalAlignment = HorizontalAlignment.Center;
                label.Margin = new Thickness(4);
                root.Children.Add(label);
            }

            while (IsRunning)
            {
                DispatchedHandler job = null;

                var str = "Cap: " + (int)(MemoryManager.AppMemoryUsageLimit / 1048576) + "MB";
                var now = (int)(MemoryManager.AppMemoryUsage / 1048576);
                // Peak only ever rises while the app runs, and nothing in this class resets it.
                if (now > Peak)
                {
                    Peak = now;
                }
                str += " Peak: " + Peak + "MB";
                str += " Now: " + now + "MB";
                if (label != null)
                {
                    label.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, job ?? (job = () =>
                    {
                        // This is checked again inside the dispatched call because Stop may have
                        // set label to null after this call was queued.
                        if (label != null)
                        {
                            label.Text = str;
                        }
                    }));
                }
                // The readout refreshes about once a second, and it can take up to a second after
                // Stop for the loop to end.
                await Task.Delay(1000);
            }
        }

        public static void Stop()
        {
            IsRunning = false;

            if (root != null)
            {
                root.Children.Remove(label);
                root.Children.Remove(rect);
                label = null;
                rect = null;
                root = null;
            }
        }
    }
}
