#region

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Autofac;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Lumia.ImageViewer;
using Microsoft.Phone.Controls;
using Rect = Windows.Foundation.Rect;

#endregion

namespace Lumia.CreativeStudio.ViewModel
{
    public class ColorPopViewModel : ViewModelBase
    {
        public const int MaxColorsCount = 5;

        /// <summary>
        /// DrawingValue and ErasingValue are the mask byte written by EditMask: 0 paints the area
        /// back to colour and 255 erases it.
        /// </summary>
        public const byte DrawingValue = 0;

        public const byte ErasingValue = 255;

        private bool _isFirstHintShown;

        private bool _isPanningHintShown;

        private bool _isAddFloodingHintShown;

        private bool _isRemoveFloodingHintShown;

        private bool _isEditHintShown;

        private ColorPopController _controller;

        private ImageViewerControl _imageViewer;

        private TaskCompletionSource<bool> _closingTaskCompletionSource;

        public int BrushSize { get; private set; }
    
        public Rect DisplayRect { get; private set; }      
 
        public bool ColorPopEffectHasMask
        {
            get
            {
                return ColorPopEffect.HasMask;  
            }
        }

        public bool IsFloodingActive { get; private set; }

        public int ColorCount 
        { 
            get
            {
                return _controller == null ? 0 : _controller.GetDominantColorCount();
            }
        }

        public Color[] DominantColors 
        { 
            get
            {
                return _controller == null ? new Color[0] : _controller.GetDominantColors();
            }
        }

        public ColorPopEffectInfo ColorPopEffect
        {
            get { return Ctx.ImageAdjust.ColorPopEffect; }
        }

        public byte CurrentButtonState
        {
            get { return ColorPopEffect.ButtonStates; }
        }

        public ImageOrientation ImageOrientation
        {
            get { return Ctx.Photo.Orientation; }
        }

        public async Task Activate(ImageViewerControl imageViewer, CancellationToken token)
        {
            // The controller is stored only after InitializeAsync completes, so a cancelled or
            // failed initialisation leaves _controller null and ColorCount and DominantColors keep
            // returning their empty values.
            var controller = new ColorPopController(FiltersPipelineController);
            await controller.InitializeAsync(ColorPopEffect, imageViewer, token);
            _controller = controller;
            _imageViewer = imageViewer;
            // Brush size follows the pipeline output size, so strokes scale with the rendered
            // image rather than with the screen.
            BrushSize = ImageProcessing.CalculateBrushSize(FiltersPipelineController.OutputSize);
            DisplayRect = GetImageDisplayRect(); 

            CompareUiController.OnHidingCompleted += CompareUiController_OnHidingCompleted;
        }

        public ColorPopColoringMode EditingMode { get; set; }

        /// <summary>
        /// Re-applies the colour-pop result once the compare view has hidden the original, and is
        /// detached in CloseAndRenderColorPop before the controller is disposed.
        /// </summary>
        private void CompareUiController_OnHidingCompleted(object sender, EventArgs e)
        {
            _controller.Apply(_imageViewer);
        }

        public void ResetColorPop()
        {
            this.ColorPopEffect.Reset();
        }

        public async Task TapToFloodAsync(Point p, CancellationToken token)
        {
            try
            {
                await _controller.TappedToFloodAsync(p, _imageViewer, token);
                ShowHintText(ColorPopHintText.RemoveFlooding);
            }
            catch (AggregateException exception)
            {
                // Rethrows the first inner exception so callers see the underlying failure instead
                // of the wrapper; any further inner exceptions are dropped.
                throw exception.InnerException;
            }
        }

        public Task ActivateDrawingModeAsync()
        {
            return _controller.ActivateDrawingMode(_imageViewer);
        }

        public void Refresh()
        {
            // Showing the original before applying makes the viewer redraw from the unedited
            // photo, so the applied effect is never layered over a previous result.
            _controller.ShowOriginal(_imageViewer);
            _controller.Apply(_imageViewer);
        }

        public void DeactivateMaskEditing(ColorpopClosingMode mode)
        {
            _controller.DeactivateDrawingMode(_imageViewer, ConvertClosingMode(mode));
        }

        /// <summary>
        /// Maps the view's closing mode to the controller's; any value outside ConfirmAndClose, Close
        /// and ModuleClosing throws instead of silently choosing one.
        /// </summary>
        private static ColorpopToolClosingMode ConvertClosingMode(ColorpopClosingMode mode)
        {
            switch (mode)
            {
                case ColorpopClosingMode.ConfirmAndClose:
                    return ColorpopToolClosingMode.ConfirmAndClose;
                case ColorpopClosingMode.Close:
                    return ColorpopToolClosingMode.Close;
                case ColorpopClosingMode.ModuleClosing:
                    return ColorpopToolClosingMode.ModuleClosing;
                default:
                    throw new InvalidOperationException("Unknown mode");
            }
        }

        public async Task OpenFloodingTool()
        {
            await _controller.ActivateFloodingMode(_imageViewer);
            // The flag is set only after the flooding mode is active, so a failed activation
            // leaves IsFloodingActive false.
            IsFloodingActive = true;
            ShowHintText(ColorPopHintText.AddFlooding);
        }

        public void CloseFloodingTool(ColorpopClosingMode mode)
        {
            _controller.DeactivateFloodingMode(_imageViewer, ConvertClosingMode(mode));
            IsFloodingActive = false;
        }

        public void ApplyColorpop()
        {
            _controller.ApplyColorPop();
        }

        public async Task CloseAndRenderColorPop()
        {
            if (_controller == null)
            {
                return;
            }

            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);

            // The completion source and the upload callback must be in place before
            // ApplyAndRenderColorpop starts, or a callback raised during rendering would find no
            // source to complete and the await below would never return.
            _closingTaskCompletionSource = new TaskCompletionSource<bool>();
            FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback += ImageUploadIsReadyCallback;

            _controller.ApplyAndRenderColorpop();
            _controller.Close();
            CompareUiController.OnHidingCompleted -= CompareUiController_OnHidingCompleted;

            // Completes only when ImageUploadIsReadyCallback runs; until then the busy indicator
            // started above stays on and the upload handler stays subscribed.
            await _closingTaskCompletionSource.Task;

            FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback -= ImageUploadIsReadyCallback;
        }

        private void ImageUploadIsReadyCallback(object sender, ImageUploadEventArgs args)
        {
            // The controller is disposed here rather than in CloseAndRenderColorPop because the
            // upload finishes after Close returns, and _controller is null afterwards so a second
            // close call returns at once.
            ColorPopController.CloseMaskMode(args.ImageViewer);
            FiltersPipeline.Utils.SafeDisposeAndNull(ref _controller);
            _closingTaskCompletionSource.SetResult(true);
        }

        /// <summary>
        /// NoIndication blocks input while the colour is toggled without showing a spinner; if the
        /// awaited call throws, StopIsBusy is not reached.
        /// </summary>
        public async Task EnableDominantColor(int index)
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);
            await _controller.EnableDominantColorAsync(index, _imageViewer);
            IsBusyViewModel.StopIsBusy();
        }

        public async Task DisableDominantColor(int index)
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilStopped);
            await _controller.DisableDominantColorAsync(index, _imageViewer);
            IsBusyViewModel.StopIsBusy();
        }

        public void EditMask(Point point, Point lastPoint, byte value)
        {
            _controller.DrawOnMask(_imageViewer, point, lastPoint, value);
        }

        public bool IsButtonChecked(int index)
        {
            // Each dominant colour button maps to one bit of ButtonStates: index 2 tests mask
            // 0b00000100, so only indexes 0 to 7 fit in the byte, which covers MaxColorsCount of
            // 5.
            return (CurrentButtonState & (byte)(1 << index)) != 0;
        }

        /// <summary>
        /// Each hint except the error hint shows at most once per view model instance; the error
        /// hint shows every time it is requested.
        /// </summary>
        public void ShowHintText(ColorPopHintText mode)
        {
            string text = null;
            bool showText = false;
            switch (mode)
            {
                case ColorPopHintText.First:
                    if (!_isFirstHintShown)
                    {
                        text = AppResources.NLNokiaCreativeStudioColorPopEntryHintText;
                        _isFirstHintShown = true;
                        showText = true;
                    }

                    break;
                case ColorPopHintText.Panning:
                    if (!_isPanningHintShown)
                    {
                        text = AppResources.NLNokiaCreativeStudioColorPopPanHintText;
                        _isPanningHintShown = true;
                        showText = true;
                    }

                    break;
                case ColorPopHintText.AddFlooding:
                    if (!_isAddFloodingHintShown)
                    {
                        text = AppResources.NLNokiaCreativeStudioColorpopFloodingAddHintText;
                        _isAddFloodingHintShown = true;
                        showText = true;
                    }

                    break;
                case ColorPopHintText.RemoveFlooding:
                    if (!_isRemoveFloodingHintShown)
                    {
                        text = AppResources.NLNokiaCreativeStudioColorpopFloodingRemoveHintText;
                        _isRemoveFloodingHintShown = true;
                        showText = true;
                    }

                    break;
                case ColorPopHintText.EditMask:
                    if (!_isEditHintShown)
                    {
                        text = AppResources.NLNokiaCreativeStudioColorPoPEditMaskText;
                        _isEditHintShown = true;
                        showText = true;
                    }

                    break;
                case ColorPopHintText.NoColors:
                    text = AppResources.NLNokiaCreativeStudioColorPopErrorHintText;
                    showText = true;
                    break;
            }

            if (showText)
            {
                // Calls the string overload from the base class, so text is null only when
                // showText is false and this line is skipped.
                ShowHintText(text);
            }
        }
    }
}
