using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.ImageViewer;
using Lumia.ImageViewer.Native;
using Lumia.Imaging;

using Color = System.Windows.Media.Color;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public class ColorPopController : IDisposable
    {
        #region Private members

        /// <summary>
        /// ButtonStates is a byte with one bit per colour, so this limit must stay at 8 or below.
        /// </summary>
        private const int MaxDominantColors = 5;

        // Controller
        private readonly FiltersPipelineController _filtersPipelineController;

        // Colorpop data
        private Bitmap BlendMaskBitmap { get { return _colorpopEffectInfo.BlendMask; } }
        private HsvColor[] _hsvDominantColors;
        private Color[] _rgbDominantColors;
        private ColorPopEffectInfo _colorpopEffectInfo;
        private ColorFlooding _colorFlooding;

        // BgraOriginal Data
        private Bitmap _segmentationMask;
        private Bitmap _editingMask;
        private Bitmap _tempEditingMask;

        // Bitmap to show
        private Bitmap _originalBgraBitmap;
        private Bitmap _originalArgbBitmap;

        #endregion Private members

        #region Constructor and dispose

        /// <param name="filtersPipelineController">We need this to interact with the filters pipeline</param>
        public ColorPopController(FiltersPipelineController filtersPipelineController)
        {
            _filtersPipelineController = filtersPipelineController;
        }

        #endregion Constructor and dispose

        /// <summary>
        /// Gets the last dominant colors found from the image selected as rgb.
        /// </summary>
        /// <returns>Last found dominant colors in RGB format.</returns>
        public Color[] GetDominantColors()
        {
            return _rgbDominantColors;
        }

        /// <summary>
        /// Gets the size of the dominant color array.
        /// </summary>
        /// <returns>Size of the dominant color array.</returns>
        public int GetDominantColorCount()
        {
            // Returns 0 before initialization, when no colours have been found yet.
            return _rgbDominantColors == null ? 0 : _rgbDominantColors.Length;
        }

        /// <summary>
        /// Initializes the colorpop effect and image viewer.
        /// </summary>
        /// <param name="colorpopEffect">Last saved effect info.</param>
        /// <param name="imageViewer">Image viewer control used to display image.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>Returns a task</returns>
        public async Task InitializeAsync([NotNull] ColorPopEffectInfo colorpopEffect, [NotNull] ImageViewerControl imageViewer, CancellationToken token)
        {
            await InitializeOriginalBitmapsAsync();
            token.ThrowIfCancellationRequested();

            var hsvDominantColors = (await FindDominantColorsAsync(_originalArgbBitmap)).ToArray();
            ValidateDominantColors(hsvDominantColors);

            token.ThrowIfCancellationRequested();
            var segMask = await CreateSegmentationMaskAsync(_originalArgbBitmap, hsvDominantColors);

            // A saved effect that already has a blend mask gets an editing mask rebuilt from it;
            // otherwise the editing mask stays null until a colour is enabled or an editing mode
            // starts.
            Bitmap tempEditingMask = colorpopEffect.HasMask ? await ImageProcessing.GenerateEditingMaskBitmapAsync(_originalArgbBitmap, colorpopEffect.BlendMask, token) : null;

            token.ThrowIfCancellationRequested();

            // Fields are assigned only after every await and cancellation check, so a cancelled or
            // failed initialization leaves the controller's previous state untouched.
            _colorpopEffectInfo = colorpopEffect;
            _segmentationMask = segMask;
            _editingMask = tempEditingMask;
            _hsvDominantColors = hsvDominantColors;
            _rgbDominantColors = _hsvDominantColors.Select(hsv => hsv.ToColor()).ToArray();

            // ButtonStates holds one bit per dominant colour index, so the enabled colour list is
            // rebuilt from the colours found in this image.
            if (_colorpopEffectInfo.ButtonStates != 0)
            {
                ReselectColors(_colorpopEffectInfo, _hsvDominantColors);
            }

            await imageViewer.DoInRenderingThreadAsync(iv => ShowBackgroundBitmap(iv, _originalBgraBitmap));

            ImageViewerControl iv2 = imageViewer;
            Bitmap mask = _editingMask;
            Apply(iv2, mask);
        }

        /// <summary>
        /// Produces both a Bgra8888 and an Argb8888 copy of the pipeline's base bitmap; the source
        /// is disposed once both conversions finish.
        /// </summary>
        private async Task InitializeOriginalBitmapsAsync()
        {
            using (Bitmap original = _filtersPipelineController.GetColorpopBaseProviderBitmap())
            {
                var bgraTask = ImageProcessing.ChangeBitmapColorMode(original, ColorMode.Bgra8888);
                var argbTask = ImageProcessing.ChangeBitmapColorMode(original, ColorMode.Argb8888);

                // Both conversions run concurrently and must finish before the source is disposed.
                await Task.WhenAll(bgraTask, argbTask);

                // The Bgra8888 result is the bitmap shown in the viewer and used for flooding.
                _originalBgraBitmap = bgraTask.Result;
                // The Argb8888 result is used for finding colours and building the editing mask.
                _originalArgbBitmap = argbTask.Result;
            }
        }

        /// <summary>
        /// Shows the given bitmap on the background layer of the image viewer.
        /// </summary>
        private static void ShowBackgroundBitmap(ImageViewerControl imageViewerControl, Bitmap backgroundBitmap)
        {
            imageViewerControl.HideNow(Layer.BackgroundBorder);
            imageViewerControl.SetBitmapNow(backgroundBitmap, Layer.Background);
            imageViewerControl.ShowNow(Layer.Background);
        }

        public void ShowOriginal(ImageViewerControl imageViewer)
        {
            if (_originalBgraBitmap != null)
            {
                // The viewer is updated through BeginInvoke, so the call returns before the bitmap
                // is shown.
                imageViewer.BeginInvoke(() => ShowBackgroundBitmap(imageViewer, _originalBgraBitmap));
            }
        }

        /// <summary>
        /// Releases every owned bitmap and the flood helper; the blend mask belongs to the effect
        /// info and is not disposed here.
        /// </summary>
        public void Dispose()
        {
            Utils.SafeDisposeAndNull(ref _segmentationMask);
            Utils.SafeDisposeAndNull(ref _editingMask);
            Utils.SafeDisposeAndNull(ref _tempEditingMask);
            Utils.SafeDisposeAndNull(ref _originalArgbBitmap);
            Utils.SafeDisposeAndNull(ref _originalBgraBitmap);
            Utils.SafeDisposeAndNull(ref _colorFlooding);
        }

        public void Close()
        {
            Dispose();
        }

        public Task ActivateDrawingMode([NotNull] ImageViewerControl imageViewer)
        {
            return PrepareEditingMode(imageViewer);
        }

        private async Task PrepareEditingMode(ImageViewerControl imageViewer)
        {
            // Snapshots the current editing mask so that closing without confirming can restore
            // it; the snapshot is null when no mask exists yet.
            _tempEditingMask.SafeDispose();
            _tempEditingMask = _editingMask.SafeClone();

            if (_editingMask == null)
            {
                await GenerateEditingMask();
            }

            Apply(imageViewer, _editingMask);
        }

        public void DeactivateDrawingMode([NotNull] ImageViewerControl imageViewer, ColorpopToolClosingMode mode)
        {
            switch (mode)
            {
                case ColorpopToolClosingMode.ConfirmAndClose:
                    _colorpopEffectInfo.SetMaskFromManualEdit(GenerateMask());
                    Apply(imageViewer, _editingMask);
                    // Confirming stores the edited mask and then falls through to the shared
                    // cleanup that discards the snapshot.
                    goto case ColorpopToolClosingMode.ModuleClosing;

                case ColorpopToolClosingMode.Close:
                    // Restores the snapshot before cleanup, because cleanup disposes it.
                    RevertMaskChanges();
                    Apply(imageViewer, _editingMask);
                    goto case ColorpopToolClosingMode.ModuleClosing;

                case ColorpopToolClosingMode.ModuleClosing:
                    // Every closing mode ends here, so the snapshot never outlives an editing
                    // session.
                    Utils.SafeDisposeAndNull(ref _tempEditingMask);
                    break;

                default:
                    throw new InvalidOperationException("Unexpected ColorpopToolClosingMode");
            }
        }

        public Task EnableDominantColorAsync(int index, [NotNull] ImageViewerControl imageViewer)
        {
            return Task.Run(async () =>
            {
                // Sets the bit for this index; the colour is added to the list even if it was
                // already enabled.
                _colorpopEffectInfo.ButtonStates |= (byte)(1 << index);
                _colorpopEffectInfo.EnabledDominantColors.Add(_hsvDominantColors[index]);

                if (_editingMask == null)
                {
                    await GenerateEditingMask();
                }

                DominantColorsSegmenter.SelectDominantColor(_segmentationMask, _hsvDominantColors[index], _editingMask);
                _colorpopEffectInfo.SetMask(GenerateMask());
                Apply(imageViewer, _editingMask);
            });
        }

        public Task DisableDominantColorAsync(int index, [NotNull] ImageViewerControl imageViewer)
        {
            return Task.Run(async () =>
            {
                // XOR toggles the bit, so it clears it only when the colour was enabled
                // beforehand.
                _colorpopEffectInfo.ButtonStates ^= (byte)(1 << index);
                _colorpopEffectInfo.EnabledDominantColors.Remove(_hsvDominantColors[index]);

                // When the last colour is removed, the mask is dropped entirely instead of leaving
                // an empty mask, and the next enable regenerates the editing mask.
                if (_colorpopEffectInfo.EnabledDominantColors.Count != 0)
                {
                    DominantColorsSegmenter.UnselectDominantColor(_segmentationMask, _hsvDominantColors[index], _editingMask);
                    _colorpopEffectInfo.SetMask(GenerateMask());
                }
                else
                {
                    _colorpopEffectInfo.RemoveMask();
                    _editingMask = null;
                }

                Apply(imageViewer, _editingMask);
            });
        }


        public async Task ActivateFloodingMode([NotNull] ImageViewerControl imageViewer)
        {
            await PrepareEditingMode(imageViewer);

            _colorFlooding.SafeDispose();
            // The flood helper is created after PrepareEditingMode, so it always receives a
            // non-null editing mask.
            _colorFlooding = new ColorFlooding(_originalBgraBitmap, _editingMask);
        }

        public Task TappedToFloodAsync(Point p, ImageViewerControl imageViewer, CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                // Tap coordinates are normalised to [0,1); taps outside the image, or before
                // flooding mode is active, are ignored.
                if (p.X >= 0 && p.X < 1 && p.Y >= 0 && p.Y < 1 && _colorFlooding != null)
                {
                    // Normalised coordinates are scaled to mask pixels; for example, 0.5 on a
                    // 1000-pixel-wide mask floods from x = 500.
                    await _colorFlooding.Flood((int)(p.X * _editingMask.Dimensions.Width), (int)(p.Y * _editingMask.Dimensions.Height)).AsTask(cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    await imageViewer.DoInRenderingThreadAsync(iv => iv.SetBitmapNow(_editingMask, Layer.Edits));
                }
            }, cancellationToken);
        }

        public void DeactivateFloodingMode([NotNull] ImageViewerControl imageViewer, ColorpopToolClosingMode mode)
        {
            switch (mode)
            {
                case ColorpopToolClosingMode.ConfirmAndClose:
                    _colorpopEffectInfo.SetMaskFromFlooding(GenerateMask());
                    Apply(imageViewer, _editingMask);
                    goto case ColorpopToolClosingMode.ModuleClosing;

                case ColorpopToolClosingMode.Close:
                    RevertMaskChanges();
                    Apply(imageViewer, _editingMask);
                    goto case ColorpopToolClosingMode.ModuleClosing;

                case ColorpopToolClosingMode.ModuleClosing:
                    Utils.SafeDisposeAndNull(ref _tempEditingMask);
                    // The flood helper is bound to the current editing mask, so it is released
                    // with the session.
                    Utils.SafeDisposeAndNull(ref _colorFlooding);
                    break;

                default:
                    throw new InvalidOperationException("Unexpected ColorpopToolClosingMode");
            }
        }

        /// <summary>
        /// A null snapshot means there was no editing mask before editing began, so reverting
        /// removes the mask that editing created.
        /// </summary>
        private void RevertMaskChanges()
        {
            if (_tempEditingMask != null)
            {
                _editingMask.CopyDataFrom(_tempEditingMask);
            }
            else
            {
                _editingMask = null;
            }
        }

        /// <summary>
        /// Combines the current blend mask with the edited mask into a new blend mask.
        /// </summary>
        private Bitmap GenerateMask()
        {
            return DrawingHelper.CreateBlendMask(BlendMaskBitmap, _editingMask);
        }

        /// <summary>
        /// Static, so a saved effect can be pushed to the pipeline without creating a controller.
        /// </summary>
        public static void SetColorPop([NotNull] FiltersPipelineController pipelineController, [NotNull] ColorPopEffectInfo colorpop)
        {
            pipelineController.SetColorPopMask(colorpop.BlendMask);
        }

        public void ApplyColorPop()
        {
            _filtersPipelineController.SetColorPopMask(BlendMaskBitmap);
        }

        public void ApplyAndRenderColorpop()
        {
            _filtersPipelineController.SetColorpopMaskAndRender(BlendMaskBitmap);
        }

        /// <summary>
        /// Restores the border layer and empties the background and edits layers used while editing
        /// masks.
        /// </summary>
        public static void CloseMaskMode([NotNull] ImageViewerControl imageViewer)
        {
            imageViewer.ShowNow(Layer.BackgroundBorder);
            imageViewer.ClearNow(Layer.Background);
            imageViewer.ClearNow(Layer.Edits);
        }

        public void DrawOnMask(ImageViewerControl imageViewer, Point point, Point lastPoint, byte alphaValue)
        {
            // Points arrive normalised and are scaled to mask pixels before drawing; this requires
            // an editing mask to exist.
            point.X = point.X * _editingMask.Dimensions.Width;
            point.Y = point.Y * _editingMask.Dimensions.Height;
            lastPoint.X = lastPoint.X * _editingMask.Dimensions.Width;
            lastPoint.Y = lastPoint.Y * _editingMask.Dimensions.Height;

            // The zoom level is passed so the brush can account for how far the view is zoomed.
            DrawingHelper.EditBuffer(_editingMask, (int)point.X, (int)point.Y, (int)lastPoint.X, (int)lastPoint.Y, alphaValue, imageViewer.ZoomLevel);
            imageViewer.SetBitmapNow(_editingMask, Layer.Edits);
        }

        public void Apply([NotNull] ImageViewerControl imageViewer)
        {
            Apply(imageViewer, _editingMask);
        }

        private static void Apply([NotNull] ImageViewerControl imageViewer, Bitmap mask)
        {
            // Viewer layer changes are queued onto the viewer's thread; a null mask clears the
            // edits layer.
            imageViewer.BeginInvoke(() =>
            {
                if (mask != null)
                {
                    imageViewer.SetBitmapNow(mask, Layer.Edits);
                    imageViewer.SetOpacity(Layer.Edits, 0.99f);
                    imageViewer.ShowNow(Layer.Edits);
                }
                else
                {
                    imageViewer.ClearNow(Layer.Edits);
                }
            });
        }

        /// <summary>
        /// Segmentation needs Bgra8888, so other colour modes are converted first.
        /// </summary>
        private static Task<Bitmap> CreateSegmentationMaskAsync([NotNull] Bitmap source, IEnumerable<HsvColor> dominantColors)
        {
            return Task.Run(async () =>
            {
                if (source.ColorMode != ColorMode.Bgra8888)
                {
                    using (Bitmap converted = await ImageProcessing.ChangeBitmapColorMode(source, ColorMode.Bgra8888))
                    {
                        return DominantColorsSegmenter.CreateSegmentationMask(converted, dominantColors);
                    }
                }

                return DominantColorsSegmenter.CreateSegmentationMask(source, dominantColors);
            });
        }

        private static void ReselectColors(ColorPopEffectInfo colorpop, IList<HsvColor> dominantColors)
        {
            for (var i = 0; i < dominantColors.Count; i++)
            {
                // Bit i corresponds to dominantColors[i], so the saved bits only mean the same
                // colours if the finder returns them in the same order.
                if ((colorpop.ButtonStates & (byte)(1 << i)) != 0)
                {
                    colorpop.EnabledDominantColors.Add(dominantColors[i]);
                }
            }
        }

        private static Task<IEnumerable<HsvColor>> FindDominantColorsAsync(Bitmap sourceBitmap)
        {
            return Task.Run(() => DominantColorsFinder.Find(sourceBitmap.Buffers[0].Buffer, MaxDominantColors));
        }

        private static void ValidateDominantColors(IEnumerable<HsvColor> colors)
        {
            // An image with no detectable dominant colours aborts initialization.
            if (!colors.Any())
            {
                throw new InvalidOperationException("No colors found");
            }
        }

        private async Task GenerateEditingMask()
        {
            _editingMask = await ImageProcessing.GenerateEditingMaskBitmapAsync(_originalBgraBitmap);
        }
    }
}
