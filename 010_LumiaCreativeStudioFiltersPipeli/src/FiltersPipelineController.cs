using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline.Stages;
using Lumia.Imaging;
using Lumia.Imaging.Artistic;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Wrapper for the filters pipeline.
    /// </summary>
    public class FiltersPipelineController : IDisposable
    {
        /// <summary>
        /// Handler for ImageReady; receives each preview bitmap produced by the pipeline.
        /// </summary>
        public delegate void ProcessImage(Bitmap bitmap);
        public event EventHandler ProcessingIsReady;
        public event ProcessImage ImageReady;
        private bool _autoEnhance;
        /// <summary>
        /// Recreated on every load; settings held in the fields below are replayed onto each new
        /// instance so edits survive a reload.
        /// </summary>
        private FiltersPipeline _impl;
        private EffectType _effect;
        private BlurEffectInfo _blurEffect;
        private readonly AdjustValuesStruct _adjustValues = new AdjustValuesStruct();
        private readonly List<Rect> _selectedAreas = new List<Rect>();

        public Windows.Foundation.Size OutputSize
        {
            get { return _impl.OutputSize; }
        }





        /// <summary>
        /// Full-resolution source kept for EncodeJpegAsync, which renders from it rather than from
        /// the preview-sized decode.
        /// </summary>
        private Windows.Storage.Streams.IBuffer _imageData;
        private System.Threading.Thread _processingThread;
        private InitialStage _jpegDecodingStage;
        /// <summary>
        /// Kept, along with the blueprint task, so CompleteRenderingAsync can wait for an encode in
        /// progress.
        /// </summary>
        private Task<IBuffer> _renderingTask;
        private Task<IImageProvider> _blueprintTask;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public FiltersPipelineController()
        {
            _blurEffect = new BlurEffectInfo();
        }

        //public member functions

        /// <summary>
        /// Loads image.
        /// </summary>
        public async Task LoadAsync(byte[] imageData, CancellationToken token)
        {
            // The token only cancels before the work starts; a load already running finishes, and
            // the check after it reports the cancellation.
            await Task.Run(() => Load(imageData.AsBuffer()), token).ConfigureAwait(false);
            // Assigned whenever the load ran, so the encode source always matches the image the
            // pipeline holds.
            _imageData = imageData.AsBuffer();
            token.ThrowIfCancellationRequested();
        }

        private void Load(IBuffer imageData)
        {
            // Unhooks, disposes and joins the old pipeline before a new one is built; Start must
            // be called again afterwards.
            Stop();

            CreateFiltersPipelineImplementation(imageData);
        }

        public void Start()
        {
            // Guards against starting two processing threads; a second Start without a Stop
            // throws.
            lock (this)
            {
                if (_processingThread != null)
                {
                    throw new InvalidOperationException("Processing thread is already started");
                }

                _processingThread = new Thread(ProcessingThread) { Name = "FiltersPipeline" };
                _processingThread.Start();
            }
        }

        public void Stop()
        {
            lock (this)
            {
                // Handlers are removed before disposal so a late callback cannot reach this
                // controller.
                _impl.SafeInvoke(obj =>
                {
                    obj.ImageReady -= OnImageReady;
                    obj.ProcessingIsReady -= OnFiltersPipelineProcessingIsReady;
                });
                Utils.SafeDisposeAndNull(ref _impl);

                if (_processingThread != null)
                {
                    // Blocks until Run returns, which relies on disposing the pipeline ending its
                    // loop; calling Stop from inside a pipeline callback would wait on its own
                    // thread.
                    _processingThread.Join();
                    _processingThread = null;
                }
            }
        }

        //*protected member functions

        /// <summary>
        /// Raises signal that image is ready.
        /// </summary>
        /// <param name="bitmap"></param>
        protected virtual void OnImageReady(Bitmap bitmap)
        {
            // Copies the delegate so an unsubscribe between the check and the call cannot cause a
            // null invoke.
            var imageReady = ImageReady;
            if (imageReady != null)
            {
                imageReady(bitmap);
            }
        }





        /// <summary>
        /// Creates filterspipeline.
        /// </summary>
        /// <param name="jpeg"></param>
        private void CreateFiltersPipelineImplementation(IBuffer jpeg)
        {
            _impl = CreateFiltersPipelineObject(jpeg);
            _impl.ImageReady += OnImageReady;
            _impl.ProcessingIsReady += OnFiltersPipelineProcessingIsReady;

            // Replays the stored edits so a freshly loaded image starts with the user's current
            // settings.
            _impl.SetAdjust(_adjustValues);
            _impl.SetAutofix(_autoEnhance);
            _impl.SetEffect(_effect);
            _impl.SetBlurEffect(_blurEffect);
            _impl.SetRedEye(_selectedAreas);
        }

        private FiltersPipeline CreateFiltersPipelineObject(Windows.Storage.Streams.IBuffer jpeg)
        {
            // Previews are decoded at viewer size, not full resolution, to limit memory.
            var size = ImageUtils.CalculateImageSizeForImageViewer(jpeg);

            _jpegDecodingStage.SafeDispose();
            _jpegDecodingStage = CreateJpegDecodingStage(jpeg, size);
            return new FiltersPipeline(_jpegDecodingStage, size);
        }

        private static InitialStage CreateJpegDecodingStage(Windows.Storage.Streams.IBuffer jpeg, Windows.Foundation.Size outputSize)
        {
            // The cached bitmap at output size is what the colour pop and red-eye helpers clone
            // from.
            return new FileDecodingStage(jpeg)
            {
                BitmapCache = true,
                BitmapCacheSize = outputSize
            };
        }

        private void OnFiltersPipelineProcessingIsReady(object sender, EventArgs e)
        {
            if (ProcessingIsReady != null)
            {
                ProcessingIsReady(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs on the dedicated thread; returns at once if nothing is loaded.
        /// </summary>
        private void ProcessingThread()
        {
            if (_impl != null)
            {
                _impl.Run();
            }
        }

        #region Public Members

        public void Dispose()
        {
            Stop();
            _jpegDecodingStage.SafeDispose();
        }
        #endregion

        /// <summary>
        /// Perform the saving pipeline.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<IBuffer> EncodeJpegAsync(CancellationToken token)
        {
            // Encoding at full resolution needs a lot of memory, so collection is prompted around
            // this block.
            using (new GcTrigger())
            using (var imageSource = new BufferImageSource(_imageData))
            {
                var info = await imageSource.GetInfoAsync();
                // The same edit settings are applied to the full-size source, giving a result that
                // matches the preview.
                _blueprintTask = _impl.CreatePipelineBlueprintAsync(imageSource, info.ImageSize, token);
                var provider = await _blueprintTask.ConfigureAwait(false);
                token.ThrowIfCancellationRequested();
                using (var jpegRenderer = new JpegRenderer(provider))
                {
                    _renderingTask = jpegRenderer.RenderAsync().AsTask(token);
                    IBuffer buffer = await _renderingTask.ConfigureAwait(false);
                    return buffer;
                }
            }
        }




        /// <summary>Sets blur effect parameters.</summary>
        /// <param name="effect">Parameters</param>
        public void SetBlurEffect(BlurEffectInfo effect)
        {
            _blurEffect = effect;
            _impl.SafeInvoke(obj => obj.SetBlurEffect(effect));
        }

        /// <summary>
        /// Updates the mask without triggering a render; SetColorpopMaskAndRender is the rendering
        /// variant.
        /// </summary>
        public void SetColorPopMask(Bitmap mask)
        {
            _impl.SafeInvoke(obj => obj.SetColorPopMaskSilently(mask));
        }

        public void SetColorpopMaskAndRender(Bitmap mask)
        {
            _impl.SafeInvoke(obj => obj.SetColorPopMask(mask));
        }

        public void SetDofEffect(DepthOfFieldEffectInfo effect, double quality)
        {
            _impl.SafeInvoke(
                obj =>
                    obj.SetDofEffect(effect.SegmentationMask, effect.BlurLevel, effect.BlurMode,
                        quality));
        }

        public void SetEffect(EffectType effect)
        {
            // Skips the pipeline call when the effect is unchanged, avoiding a needless re-render.
            if (effect != _effect)
            {
                _effect = effect;
                _impl.SafeInvoke(obj => obj.SetEffect(effect));
            }
        }

        public void SetAdjustments(float vibranceAndDesaturation, float shadows, float brightness,
            float clarity, float colorTone)
        {
            // Redundant renders are avoided the same way; the stored copy is what a later reload
            // reuses.
            if (!_adjustValues.Equals(vibranceAndDesaturation, shadows, brightness, clarity, colorTone))
            {
                var adjustStruct = new AdjustValuesStruct
                {
                    Vibrance = vibranceAndDesaturation,
                    Shadows = shadows,
                    Brightness = brightness,
                    Clarity = clarity,
                    ColorTone = colorTone
                };
                // setting new values to class variable
                adjustStruct.CopyTo(_adjustValues);

                // The struct passed here is a separate instance, so the pipeline never holds the
                // stored field itself.
                _impl.SafeInvoke(obj => obj.SetAdjust(adjustStruct));
            }
        }

        public void SetAutoEnhance(bool autoEnhance)
        {
            if (_autoEnhance != autoEnhance)
            {
                _autoEnhance = autoEnhance;
                _impl.SafeInvoke(obj => obj.SetAutofix(_autoEnhance));
            }
        }

        public void SetRedEye(List<Windows.Foundation.Rect> selectedAreas)
        {
            // Copies the list so later changes made by the caller do not alter what a reload
            // replays.
            _selectedAreas.Clear();
            _selectedAreas.AddRange(selectedAreas);
            _impl.SafeInvoke(obj => obj.SetRedEye(selectedAreas));
        }



        internal Bitmap GetColorpopBaseProviderBitmap()
        {
            // Returns a clone so the caller may change or dispose it without affecting the decode
            // cache.
            return _jpegDecodingStage.GetCachedBitmap().SafeClone();
        }

        internal Task<Bitmap> GetRedEyeBaseProviderBitmap()
        {
            return _jpegDecodingStage.GetCachedBitmap().SafeClone(ColorMode.Argb8888);
        }

        public void Refresh()
        {
            _impl.SafeInvoke(obj => obj.Wakeup());
        }

        public async Task CompleteRenderingAsync()
        {
            await WaitTaskAsync(_blueprintTask);
            await WaitTaskAsync(_renderingTask);
        }

        /// <summary>
        /// Finished, faulted or cancelled tasks are not awaited, so their exceptions are not
        /// rethrown here; only cancellation is swallowed while waiting.
        /// </summary>
        private static async Task WaitTaskAsync(Task task)
        {
            if (task == null)
            {
                return;
            }
            if (task.Status == TaskStatus.RanToCompletion ||
                task.Status == TaskStatus.Faulted ||
                task.Status == TaskStatus.Canceled)
            {
                return;
            }
            try
            {
                await task;
            }
            catch (TaskCanceledException)
            {
            }
        }
    }
}
