using System.Collections.ObjectModel;
using System.IO;
using Lumia.AppTk.Base.MemUtil;
using Lumia.AppTk.Framework.Core;
using Lumia.AppTk.Framework.DependencyInjection;
using Lumia.AppTk.Framework.MVVM;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.Utils;
using Windows.Foundation;

namespace Lumia.MagicEdit.ViewModels
{
    /// <summary>
    /// Landing screen: a tile for each frame of the capture, and one for the user's own blend when
    /// the capture holds one. A tile opens the blend screen of the capture's use case: three frames
    /// for HDR, two for the others.
    /// </summary>
    public class LandingViewModel : NotifyPropertyChangedBase, INavigationAware<NavigatedToContext<LandingViewModel.Arguments>>
    {
        public class Arguments
        {
            public string FilePath { get; set; }
        }

        private const double TwoWayMiddle = 0.5;
        private const double ThreeWayMiddle = 0.0;

        private RichSettings settings = new RichSettings();

        [Import]
        public INavigationManager NavigationManager { get; set; }

        [Import]
        public IImageProvider ImageProvider { get; set; }

        public ObservableCollection<LandingItemViewModel> Items { get; } = new ObservableCollection<LandingItemViewModel>();

        private bool IsThreeWay
        {
            get { return ImageProvider.UseCase == MagicUseCase.Hdr; }
        }

        /// <summary>
        /// Opens the capture file beside the JPEG. A page coming back gets a new view model, so
        /// every navigation here loads it.
        /// </summary>
        public async void NavigatedTo(NavigatedToContext<Arguments> context)
        {
            if (context.Arguments == null || context.Arguments.FilePath == null)
            {
                return;
            }

            ImageProvider.InitiateFromNar(Path.ChangeExtension(context.Arguments.FilePath, FileUtils.NarExtension));
            await ImageProvider.ReadRoisAsync();
            settings = RichSettings.CreateFromBuffer(ImageProvider.GetSettings());
            Rect cropRect = ImageProvider.GetRoiRect();

            Items.Clear();
            for (int i = 0; i < ImageProvider.Count; i++)
            {
                Items.Add(new LandingItemViewModel(ImageProvider.GetImage(i), cropRect, ImageProvider.GetImageType(i), ImageProvider.UseCase));
            }

            if (settings.Blender != null && settings.Blender.RichEditor != null)
            {
                // The saved blend shown as the pair it mixes: below zero the three-way value
                // mixes the first two frames, from zero up the last two.
                double blendValue = settings.GetRichEditorCustomBlend();
                bool lowerPair = !IsThreeWay || blendValue < 0;
                int first = lowerPair ? 0 : 1;
                double opacity = IsThreeWay && lowerPair ? blendValue + 1 : blendValue;
                Items.Add(new LandingItemViewModel(ImageProvider.GetImage(first), ImageProvider.GetImage(first + 1), opacity, cropRect, ImageType.Custom, ImageProvider.UseCase));
            }
        }

        /// <summary>
        /// Opens the blend screen at the value that shows the tile: a blended frame's own place on
        /// the slider, the saved blend for the custom tile, and for another frame (the camera's own
        /// result) the cover blend that the settings hold for the use case.
        /// </summary>
        public void OpenEditor(LandingItemViewModel item)
        {
            // A cleared selection opens nothing.
            if (item == null)
            {
                return;
            }

            int index = Items.IndexOf(item);
            int frameCount = IsThreeWay ? 3 : 2;
            double blendValue;
            if (item.ImageType == ImageType.Custom)
            {
                blendValue = settings.GetRichEditorCustomBlend();
            }
            else if (index < frameCount)
            {
                blendValue = IsThreeWay ? index - 1 : index;
            }
            else if (ImageProvider.UseCase == MagicUseCase.FlashNoFlash)
            {
                blendValue = settings.GetFnFBlend(TwoWayMiddle);
            }
            else
            {
                blendValue = IsThreeWay ? settings.GetHdrBlend(ThreeWayMiddle) : TwoWayMiddle;
            }

            if (IsThreeWay)
            {
                NavigationManager.NavigateTo(typeof(ThreeWayBlendViewModel), new ThreeWayBlendViewModel.Arguments
                {
                    ImageAIndex = 0,
                    ImageBIndex = 1,
                    ImageCIndex = 2,
                    BlendValue = blendValue,
                });
            }
            else
            {
                NavigationManager.NavigateTo(typeof(TwoWayBlendViewModel), new TwoWayBlendViewModel.Arguments
                {
                    ImageAIndex = 0,
                    ImageBIndex = 1,
                    BlendValue = blendValue,
                });
            }
        }

        public void NavigatingFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
            GCHelper.ForceCollect();
        }

        public void NavigatedFrom(Windows.UI.Xaml.Navigation.NavigationMode navigationMode)
        {
        }
    }
}
