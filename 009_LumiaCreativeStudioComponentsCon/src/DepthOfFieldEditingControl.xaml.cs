/*
 * A control that can lay a faint, non-interactive image mask over its RootCanvas and realign
 * itself when page orientation changes. CreateEditingMask adds a new Image and keeps it in
 * EditingMask. DestroyEditingMask removes it, clears its Source and resets the property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class DepthOfFieldEditingControl
    {
        public Image EditingMask { get; set; }

        public DepthOfFieldEditingControl()
        {
            InitializeComponent();
        }

        public void CreateEditingMask()
        {
            // Touches pass through the mask to the elements beneath it, and Source stays unset
            // here.
            var mask = new Image {Name = "EditingMask", IsHitTestVisible = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Opacity = 0.2 };

            EditingMask = mask;
            RootCanvas.Children.Add(EditingMask);
        }

        public void DestroyEditingMask()
        {
            // Does nothing if called twice or before CreateEditingMask.
            if (EditingMask != null)
            {
                RootCanvas.Children.Remove(EditingMask);
                EditingMask.Source = null;
                EditingMask = null;
            }
        }

        public void ChangeOrientation(PageOrientation orientation)
        {
            switch (orientation)
            {
                // Only LandscapeRight pins the control to the top-right. Every other orientation,
                // including LandscapeLeft, stretches it to fill.
                case PageOrientation.LandscapeRight:
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Top;
                    break;
                default:
                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    VerticalAlignment = VerticalAlignment.Stretch;
                    break;
            }
        }

        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }
    }
}
