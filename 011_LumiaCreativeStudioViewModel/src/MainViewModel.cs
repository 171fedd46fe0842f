using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Model.Contracts;
using Lumia.ImageViewer;
using Lumia.Metadata;
using Lumia.Metadata.Jpeg;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;
using IBuffer = Windows.Storage.Streams.IBuffer;

namespace Lumia.CreativeStudio.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            ActiveModule = ModuleId.Undefined;
        }

        public AdjustViewModel AdjustViewModel { get; set; }
        public FiltersViewModel FiltersViewModel { get; set; }
        public BlurViewModel BlurViewModel { get; set; }
        public DepthOfFieldViewModel DepthOfFieldViewModel { get; set; }
        public ReframeViewModel ReframeViewModel { get; set; }
        public ColorPopViewModel ColorPopViewModel { get; set; }
        public RedEyeViewModel RedEyeViewModel { get; set; }

        public ISavingService SavingService { get; set; }

        public ModuleId ActiveModule { get; set; }

        public INac Nac { get; set; }

        public bool IsFloodingActive
        {
            get { return ColorPopViewModel.IsFloodingActive; }
        }

        public bool IsSpvModuleActive
        {
            get { return ActiveModule == ModuleId.Reframe; }
        }

        public bool IsToolPanelActive
        {
            get { return ActiveModule != ModuleId.Undefined; }
        }

        public bool IsImageModified
        {
            get { return Ctx.IsModified; }
        }

        public bool IsOriginal
        {
            get { return Ctx.IsOriginal; }
        }

        public bool IsSavingEnabled
        {
            get { return Ctx.Photo.IsLocalImage && IsImageModified && Ctx.Photo.ImageType != Model.ImageType.NotSupported; }
        }

        public bool IsLocalImage
        {
            get { return Ctx.Photo.IsLocalImage; }
        }

        public static void InitializeFiltersPipeline(ImageViewerControl imageViewer)
        {
            FiltersPipelineFactory.Create(imageViewer);
        }

        public static Task ReleaseFiltersPipelineAsync()
        {
            return FiltersPipelineFactory.ReleaseAsync();
        }

        public async Task SaveJpegAsync(SavingMode option, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var photo = Ctx.Photo;
            // The pipeline's encoded output replaces the photo bytes first, so both save modes
            // write the edited image, not the loaded one.
            photo.ImageData = (await FiltersPipelineController.EncodeJpegAsync(token)).ToArray();
            switch (option)
            {
                case SavingMode.Replace:
                    // Masks are embedded only when replacing the original, so reopening that file
                    // can restore the depth of field and colour pop selections; a new copy carries
                    // the plain JPEG.
                    if (Ctx.ImageAdjust.DofEffect.HasMask)
                    {
                        // Flagged before the marker is added, while the same mask data is written
                        // into the file.
                        Ctx.ImageAdjust.DofEffect.IsModifiedSegmentationMask = true;
                        // Each marker wraps the current ImageData, so the colour pop marker below
                        // is added to a file that may already hold this one.
                        Ctx.Photo.ImageData = JpegExtender.AddCustomMarker("MCS.v1\0",
                                                                            CompressionHelper.Compress(Ctx.ImageAdjust.DofEffect.GetMaskData()),
                                                                            Ctx.Photo.ImageData);
                    }
                    if (Ctx.ImageAdjust.ColorPopEffect.HasMask)
                    {
                        Ctx.Photo.ImageData = JpegExtender.AddCustomMarker("colorpopData",
                                                                            CompressionHelper.Compress(Ctx.ImageAdjust.ColorPopEffect.GetMaskData()),
                                                                            Ctx.Photo.ImageData);
                    }

                    // Last cancellation point; once the replace starts it runs to completion along
                    // with the settings update.
                    token.ThrowIfCancellationRequested();
                    await SavingService.ReplaceImageAsync(Ctx);
                    // Refreshed only after the replace succeeds, so a failed save leaves the
                    // context describing the old file.
                    Ctx.RefreshImageParameters();
                    // Only replaced images are recorded as latest edited; a new copy is not.
                    AppSettings.AddPictureToLatestEdited("LatestEditedPictures", Ctx.Photo.ImageName);
                    AppSettings.Save();
                    break;
                case SavingMode.SaveAsCopy:
                    token.ThrowIfCancellationRequested();
                    await SavingService.SaveImageAsync(Ctx);
                    break;
            }
        }

        public void LogSaveActionToNac(string description, string mode)
        {
            Nac.LogSaveActionToNac(description, mode, Ctx);
        }

        public void LogExceptions(string exceptionOrigin, string exceptionMessage)
        {
            Nac.LogUserActivity("ImageEditorPage", exceptionOrigin, new Dictionary<string, object>
                {
                    { "Message", exceptionMessage }
                });
        }

        public Task RevertToOriginalAsync()
        {
            return RevertToOriginalAsync(CancellationToken.None);
        }

        public async Task RevertToOriginalAsync(CancellationToken token)
        {
            await Ctx.RevertToOriginalAsync(token);
            Nac.LogUserActivity("ImageEditorPage", "RevertedToOriginal", null);
        }

        public Task RefreshEditingStateAsync()
        {
            return RefreshEditingStateAsync(CancellationToken.None);
        }

        public async Task RefreshEditingStateAsync(CancellationToken token)
        {
            // Pipeline loading comes first because the slider and reframe state below is read
            // against the freshly loaded image.
            await LoadImageToFilterPipeLineAsync(token);
            token.ThrowIfCancellationRequested();
            UpdateSliderToolValues();
            ResetSliderToolSelections();
            ReframeViewModel.SetupOriginRatio();
        }

        /// <summary>
        /// A saved path wins over saved image bytes; if neither key exists the page cannot be
        /// rebuilt and this throws.
        /// </summary>
        public static void RecoverFromTombstone()
        {
            string recoveryString;

            // Try to open image file from path
            if (AppSettings.TryGetValue("imagePath", out recoveryString))
            {
                EditingContextFactory.SetPhotoPath(recoveryString);
                return;
            }

            // Try to create image from memory stream
            if (AppSettings.TryGetValue("imageName", out recoveryString))
            {
                // if path is not found then try to load from memory
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Open throws if the image data file is missing even though the name
                    // setting exists.
                    using (IsolatedStorageFileStream settings = isoFile.OpenFile("imageData", FileMode.Open))
                    {
                        // The stream is disposed right after this call, so SetPhotoStream must
                        // finish reading it here.
                        EditingContextFactory.SetPhotoStream(settings, recoveryString);
                    }
                }
                return;
            }

            throw new InvalidOperationException("Unable to Recover from tombstone");
        }

        public void LoadPictureFromQueryParameters(QueryStringMode mode, String query)
        {
            // The media library is disposed at the end of this block, so every picture access
            // happens inside it.
            using (var mediaLibrary = new MediaLibrary())
            {
                Picture picture = null;
                switch (mode)
                {
                    case QueryStringMode.Id:
                        picture = mediaLibrary.GetPictureFromToken(query);
                        break;
                    case QueryStringMode.Path:
                        // Only the file name is compared, so two library pictures with the same
                        // name resolve to the first match.
                        var name = Path.GetFileName(query);
                        picture = mediaLibrary.Pictures.FirstOrDefault(pic => pic.Name == name);
                        break;
                    case QueryStringMode.None:
                        break;
                }
                // An unknown token, a name with no match, or mode None leaves the editing context
                // untouched.
                if (picture != null)
                {
                    var path = picture.GetPath();
                    // Pictures outside the pictures folder are loaded as a stream copy rather than
                    // by path.
                    if (IsPictureInPicturesFolder(path))
                    {
                        EditingContextFactory.SetPhotoPath(path);
                    }
                    else
                    {
                        using (var stream = picture.GetImage())
                        {
                            EditingContextFactory.SetPhotoStream(stream, picture.Name);
                        }
                    }
                    picture.Dispose();
                }
            }
        }

        public void SetAppPageOrientation(PageOrientation orientation)
        {
            AppPageOrientation = orientation;
            ReframeViewModel.AppPageOrientation = orientation;
            BlurViewModel.AppPageOrientation = orientation;
            FiltersViewModel.AppPageOrientation = orientation;
            AdjustViewModel.AppPageOrientation = orientation;
            DepthOfFieldViewModel.AppPageOrientation = orientation;
            ColorPopViewModel.AppPageOrientation = orientation;
            RedEyeViewModel.AppPageOrientation = orientation;
        }

        public void ResetBlur()
        {
            Ctx.ImageAdjust.ResetBlur();    
        }
        
        public void ResetRedEye()
        {
            Ctx.ImageAdjust.ResetRedEye();    
        }

        public void ResetDepthOfField()
        {
            Ctx.ImageAdjust.ResetDofEffect();
        }

        public void ResetRedEyeAreas()
        {
            Ctx.ImageAdjust.ResetRedEye();
        }

        public Task ReframeFromMasterFileAsync(CancellationToken token)
        {
            return Ctx.DoReframingAsync(Ctx.CurrentRegionOfInterest, token);
        }

        public Task ShowPreviewAsync(ImageViewerControl imageViewer, CancellationToken token)
        {
            return PreviewController.ShowPreviewAsync(Ctx.Photo.ImageData, Ctx.Photo.ImageSize, imageViewer, token);
        }

        public async Task LoadImageToFilterPipeLineAsync(CancellationToken token)
        {
            // ConfigureAwait(false) means the rest of this method may run off the UI thread.
            await FiltersPipelineController.LoadAsync(Ctx.Photo.ImageData, token).ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            // Stored adjustments are pushed only after loading, so the new image starts with the
            // context's current settings before the pipeline starts.
            RefreshImage();
            FiltersPipelineController.Start();
        }

        private void RefreshImage()
        {
            var param = Ctx.ImageAdjust;

            FiltersPipelineController.SetAdjustments(param.VibranceAndDesaturation, param.Shadows, param.Brightness, param.Clarity, param.ColorTone);
            FiltersPipelineController.SetAutoEnhance(param.AutoFix);
            FiltersPipelineController.SetEffect(param.Effect);
            FiltersPipelineController.SetBlurEffect(param.BlurEffect);
            FiltersPipelineController.SetDofEffect(param.DofEffect, ImageProcessing.GetLensBlurOutputQuality());
            FiltersPipelineController.SetRedEye(param.RedEyesEffect.SelectedAreas);
            ColorPopController.SetColorPop(FiltersPipelineController, param.ColorPopEffect);
        }

        public Task OnHoldShowOriginalImage(ImageViewerControl imageViewer, CancellationToken cancellationToken)
        {
            // The size is read from the current image bytes, so the comparison view matches the
            // image shown.
            Windows.Foundation.Size parameter = MetadataService.GetImageSize(Ctx.Photo.ImageData);

            return CompareUiController.ShowOriginalImageAsync(imageViewer, Ctx.Photo.ImageData.AsBuffer(), ImageUtils.CalculateImageSizeForImageViewer(parameter), cancellationToken);
        }

        public static Task OnHoldEndedHideOriginalImage(ImageViewerControl imageViewer)
        {
            return CompareUiController.HideOriginalImageAsync(imageViewer);
        }

        private void UpdateSliderToolValues()
        {
            BlurViewModel.ResetSliderValue();
        }

        private void ResetSliderToolSelections()
        {
            AdjustViewModel.ResetSliderToolSelections();
        }

        public void RefreshFiltersPipelineImage()
        {
            FiltersPipelineController.Refresh();
        }

        public void ShowSelectedModuleName(ModuleId activeModule)
        {
            switch (activeModule)
            {
                case ModuleId.Reframe:
                    ShowToolName(AppResources.NLNokiaCreativeStudioReframeModuleText);
                    break;
                case ModuleId.Filters:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFiltersModuleText);
                    break;
                case ModuleId.Adjust:
                    ShowToolName(AppResources.NLNokiaCreativeStudioAdjustModuleText);
                    break;
                case ModuleId.Blur:
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurModuleText);
                    break;
                case ModuleId.DepthOfField:
                    ShowToolName(AppResources.NLNokiaCreativeStudioDoFModuleText);
                    break;
                case ModuleId.ColorPop:
                    ShowToolName(AppResources.NLNokiaCreativeStudioColorPopText);
                    break;
                case ModuleId.RedEye:
                    ShowToolName(AppResources.NLNokiaCreativeStudioRedEyeModuleText);
                    break;
                case ModuleId.Undefined:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("activeModule");
            }
        }

        public void ResetFloatingTextAnimationTriggers()
        {
            FloatingTextViewModel.ResetAnimationTriggers();
        }

        public void LoadAdjustmentsFromAppSettings()
        {
            // Both keys are required; a stored name without adjustments is treated as
            // unrecoverable.
            if (!AppSettings.Contains("imageName") || !AppSettings.Contains("ImageAdjust"))
            {
                throw new InvalidOperationException("Can't create editing context from settings");
            }
            Ctx.ImageAdjust = LoadStoredValues();
            Ctx.CurrentRegionOfInterest = LoadRegionOfInterestFromSettings();
        }

        private static SinglePhotoViewerUserControl.RegionOfInterest LoadRegionOfInterestFromSettings()
        {
            Dictionary<string, string> dictionary;
            // A missing key leaves the dictionary null, and it is passed through to the serializer
            // unchanged.
            AppSettings.TryGetValue("ImageCurrentRoi", out dictionary);
            return ImageParamsSerializer.LoadRegionOfInterest(dictionary);
        }

        private static ImageAdjustParams LoadStoredValues()
        {
            Dictionary<string, string> dictionary;
            // Each TryGetValue leaves its output null when the key is absent, so the serializer
            // must accept a missing dictionary or mask.
            AppSettings.TryGetValue("ImageAdjust", out dictionary);
            byte[] colorPopMask;
            AppSettings.TryGetValue("colorpopData", out colorPopMask);
            byte[] dofMask;
            AppSettings.TryGetValue("dofMask", out dofMask);
            return ImageParamsSerializer.LoadFromAppSettings(dictionary, colorPopMask, dofMask);
        }
    }
}
