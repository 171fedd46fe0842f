/*
 * Base view model that raises property-change notifications, forwards tool names, hint text and
 * slider values to a shared FloatingTextViewModel, and fits the filter pipeline's output image
 * onto the screen. GetImageDisplayRect and GetDisplayToOriginalImageRatio apply the same
 * orientation and aspect-ratio tests, so the rectangle and the scale factor always describe the
 * same fit. ContextFactory and FloatingTextViewModel must be assigned before the members that read
 * them are used. Static helpers check picture paths and pixel counts.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Model.Contracts;
using Microsoft.Phone.Controls;
using Windows.Storage;
using Rect = Windows.Foundation.Rect;

namespace Lumia.CreativeStudio.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The phone's pictures folder, as the lower-case start of its pictures' paths.
        /// </summary>
        private static string PHONE_PICTURE_FOLDER
        {
            // The trailing separator means only paths inside the folder match, and both this
            // prefix and the tested path are lower-cased, so the comparison ignores case.
            get { return (KnownFolders.PicturesLibrary.Path + System.IO.Path.DirectorySeparatorChar).ToLower(); }
        }
        private const string SD_CARD_PICTURE_FOLDER = @"d:\pictures\";
        
        protected FiltersPipelineController FiltersPipelineController
        {
            get { return FiltersPipelineFactory.Current; }
        }

        public EditingContextFactory ContextFactory { get; set; }

        public IsBusyViewModel IsBusyViewModel { get; set; }
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// Reads the factory's current context on each access rather than caching it.
        /// </summary>
        public IEditingContext Ctx
        {
            get { return ContextFactory.CurrentContext; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShowSliderValue
        {
            set { FloatingTextViewModel.ShowSliderValue = value; }
        }

        public PageOrientation AppPageOrientation { get; set; }

        protected static double DisplayApectRatio
        {
            // Ratio of height to width, matching ImageAspectRatio, so the two can be compared
            // directly.
            get { return DisplayHeight / DisplayWidth; }
        }

        protected double InvImageApectRatio
        {
            // Width over height, compared against the display ratio in landscape, where the
            // image's long side runs along the display's height.
            get { return 1/ImageAspectRatio; }
        }

        protected double ImageAspectRatio
        {
            get { return ImageHeight / ImageWidth; }
        }

        protected static double DisplayWidth
        {
            get { return Application.Current.Host.Content.ActualWidth; }
        }

        protected static double DisplayHeight
        {
            get { return Application.Current.Host.Content.ActualHeight; }
        }

        protected double ImageWidth
        {
            get { return FiltersPipelineController.OutputSize.Width; }
        }

        protected double ImageHeight
        {
            get { return FiltersPipelineController.OutputSize.Height; }
        }


        public static bool IsPictureInPicturesFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            var checker = path.ToLower();

            // Matching either prefix is enough, and null or empty paths are rejected before
            // lower-casing.
            return checker.StartsWith(PHONE_PICTURE_FOLDER) || checker.StartsWith(SD_CARD_PICTURE_FOLDER);
        }
        
        public static bool IsExtensionJpeg(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            var checker = path.ToLower();

            return checker.EndsWith(".jpg") || checker.EndsWith(".jpeg");
        }

        public static bool IsPictureSizeValid(int width, int height)
        {
            // Compares the total pixel count with a fixed limit.
            return (width * height <= 41483904);
        }

        /// <summary>
        /// Scales the image by GetDisplayToOriginalImageRatio and centres it on the fitted axis.
        /// Example, portrait with a 480x800 display and a 1000x750 image: 0.75 &lt;= 1.667, ratio
        /// 0.48, height 360, y = (800-360)/2 = 220, giving (0,220,480,360). If the orientation is
        /// neither portrait nor landscape, an empty Rect is returned.
        /// </summary>
        public Rect GetImageDisplayRect()
        {
            Rect imageBoundingRect = new Rect();

            double ratio = GetDisplayToOriginalImageRatio();
            double height = ImageHeight*ratio;
            double width = ImageWidth*ratio;

            if (AppPageOrientation.IsPortrait())
            {
                if (ImageAspectRatio <= DisplayApectRatio)
                {
                    // full width
                    double y = (DisplayHeight - height) / 2;
                    imageBoundingRect = new Rect(0, y, DisplayWidth, height);
                }
                else
                {
                    // full height
                    double x = (DisplayWidth - width) / 2;
                    imageBoundingRect = new Rect(x, 0, width, DisplayHeight);
                }
            }
            else if (AppPageOrientation.IsLandscape())
            {
                // In landscape, DisplayHeight is laid along x and DisplayWidth along y, so the
                // rectangle's axes are swapped relative to the portrait branch.
                if (InvImageApectRatio <= DisplayApectRatio) 
                { 
                    double x = (DisplayHeight - width) / 2;
                    imageBoundingRect = new Rect(x, 0, width, DisplayWidth);
                }
                else
                {
                    double y = (DisplayWidth - height) / 2;
                    imageBoundingRect = new Rect(0, y, DisplayHeight, height);
                }
            }

            return imageBoundingRect;
        }
        /// <summary>
        /// Returns the scale from image pixels to display units, or 0 for an orientation that is
        /// neither portrait nor landscape.
        /// </summary>
        public double GetDisplayToOriginalImageRatio()
        {
            double ratio = 0;
            if (AppPageOrientation.IsPortrait())
            {
                if (ImageAspectRatio <= DisplayApectRatio)
                {
                    ratio = DisplayWidth / ImageWidth;
                }
                else
                {
                    ratio = DisplayHeight / ImageHeight;
                }
            }
            else if (AppPageOrientation.IsLandscape())
            {
                if (InvImageApectRatio <= DisplayApectRatio)
                {
                    // Example, landscape with a 480x800 display and a 1000x750 image: 1000/750 =
                    // 1.333 <= 1.667, so the ratio is 480/750 = 0.64, the image becomes 640 wide,
                    // and GetImageDisplayRect centres it at x = (800-640)/2 = 80.
                    ratio = DisplayWidth / ImageHeight;
                }
                else
                {
                    ratio = DisplayHeight / ImageWidth;
                }
            }

            return ratio;

        }
        /// <summary>
        /// The body must be a member access such as () =&gt; SomeProperty; any other expression
        /// makes the cast throw InvalidCastException.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> exp)
        {
            OnPropertyChanged(((MemberExpression)exp.Body).Member.Name);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void ShowToolName(string name)
        {
            // Clears the previous name first so the new one replaces it rather than appearing
            // alongside it.
            ClearToolName();
            FloatingTextViewModel.SelectedToolName = name;
        }


        public void ClearToolName()
        {
            FloatingTextViewModel.ClearSeletedToolName();
        }

        public void ShowHintText(string hintText)
        {
            // Same clear-then-set order as ShowToolName, applied to the title hint.
            ClearHintText();
            FloatingTextViewModel.TitleHintText = hintText;
        }

        public void ShowSliderValueText(string value)
        {
            FloatingTextViewModel.SliderValueText = value;
        }

        public void ClearHintText()
        {
            FloatingTextViewModel.ClearTitleHintText();
        }
    }
}
