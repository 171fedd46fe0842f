using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.CreativeStudio.FiltersPipeline.Stages;
using Lumia.Imaging;
using Windows.Foundation;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Owns a chain of stages, source → red-eye → autofix → colour pop → combined blur → effects →
    /// clarity → adjust, that one worker thread renders through Run. Setters may be called from any
    /// thread: they update fields under _lock and wake the worker, which copies the fields into the
    /// stages before each render.
    /// </summary>
    public class FiltersPipeline : IDisposable
    {
        private volatile bool _abort;
        /// <summary>
        /// Auto-reset, so any number of setter calls between two renders wake the worker once, and
        /// that render uses the latest values.
        /// </summary>
        private readonly AutoResetEvent _incomingEvent = new AutoResetEvent(false);
        private readonly object _lock = new object();
        /// <summary>
        /// Keeps GetColorpopBaseProviderBitmap from cloning the autofix cache while a render may be
        /// rewriting it.
        /// </summary>
        private readonly object _cloneLock = new object();

        private volatile bool _autoEnhance;
        private EffectType _effectType;
        private readonly AdjustValuesStruct _adjustValues = new AdjustValuesStruct();
        private readonly List<Rect> _selectedAreas = new List<Rect>();

        private Bitmap _colorPopMask;
        private uint _blurBackgroundLevel;
        private Bitmap _blurSegmentationMask;
        private DofBlurMode _blurBackgroundBlurMode;
        private double _blurBackgroundBlurQuality;
        private readonly BlurEffectInfo _blurEffect = new BlurEffectInfo();

        private readonly ColorPopStage _colorPopStage;
        private readonly AutofixStage _autofixStage;
        private readonly BlurBackgroundStage _blurBackgroundStage;
        private readonly BlurStage _blurStage;
        private readonly CombinedStage _combinedBlurStage;
        private readonly EffectsStage _effectsStage;
        private readonly ClarityStage _clarityStage;
        private readonly AdjustStage _adjustStage;
        private readonly RedEyeStage _redEyeStage;
        private readonly Stage _finalStage;
        private readonly BitmapRenderer _bitmapRenderer;
        private readonly Bitmap _outputBitmap;

        private volatile bool _isDofActive;
        private volatile bool _isBlurActive;

        public Size OutputSize { get; private set; }

        public event EventHandler ProcessingIsReady;
        public event FiltersPipelineController.ProcessImage ImageReady;

        public FiltersPipeline(Stage source, Size outputSize)
        {
            OutputSize = outputSize;
            _outputBitmap = new Bitmap(OutputSize, ColorMode.Bgra8888);
            _bitmapRenderer = new BitmapRenderer
            {
                Bitmap = _outputBitmap
            };
            _redEyeStage = new RedEyeStage(source)
            {
                BitmapCache = true
            };
            _autofixStage = new AutofixStage(_redEyeStage)
            {
                BitmapCache = true
            };
            _colorPopStage = new ColorPopStage(_autofixStage)
            {
                BitmapCache = true
            };
            _blurBackgroundStage = new BlurBackgroundStage(_colorPopStage);
            _blurStage = new BlurStage(_colorPopStage, OutputSize);
            // Gets the background-blur stage, the plain blur stage and the unblurred colour-pop
            // output. Both blur stages read from colour pop, so only the enabled blur changes the
            // image.
            _combinedBlurStage = new CombinedStage(_blurBackgroundStage, _blurStage, _colorPopStage)
            {
                BitmapCache = true
            };
            _effectsStage = new EffectsStage(_combinedBlurStage, OutputSize)
            {
                BitmapCache = true
            };
            _clarityStage = new ClarityStage(_effectsStage)
            {
                BitmapCache = true
            };
            _adjustStage = new AdjustStage(_clarityStage);
            // GetLastStage and RenderPipeline both read _finalStage, so a stage added after adjust
            // must be assigned here too.
            _finalStage = _adjustStage;
        }

        public void Abort()
        {
            // Set after the flag, so a worker blocked in WaitOne wakes, sees _abort and leaves
            // through ThrowIfAbort.
            _abort = true;
            _incomingEvent.Set();
        }

        public void SetColorPopMask([CanBeNull] Bitmap mask)
        {
            // The caller's mask is cloned, so the caller may change or dispose its own bitmap
            // afterwards. A null mask is passed on as it is.
            LockAndNotify(() => _colorPopMask = mask.SafeClone());
        }

        /// <summary>
        /// Changes the mask without waking the worker. It takes effect on the next render started
        /// by some other call.
        /// </summary>
        public void SetColorPopMaskSilently([CanBeNull] Bitmap mask)
        {
            Lock(() => _colorPopMask = mask.SafeClone());
        }

        public void SetRedEye(List<Rect> selectedAreas)
        {
            LockAndNotify(() =>
            {
                _selectedAreas.Clear();
                _selectedAreas.AddRange(selectedAreas);
            });
        }

        public void SetAutofix(bool autoEnhance)
        {
            LockAndNotify(() => _autoEnhance = autoEnhance);
        }

        public void SetAdjust(AdjustValuesStruct values)
        {
            LockAndNotify(() => values.CopyTo(_adjustValues));
        }

        public void SetEffect(EffectType effectType)
        {
            LockAndNotify(() => _effectType = effectType);
        }

        public void SetBlurEffect(BlurEffectInfo blurEffect)
        {
            LockAndNotify(() =>
            {
                // Unchanged blur settings leave the active flags alone, so they do not undo a
                // depth-of-field choice made since.
                if (!blurEffect.Equals(_blurEffect))
                {
                    blurEffect.CopyTo(_blurEffect);

                    // Plain blur and depth-of-field blur exclude each other. Turning one on turns
                    // the other off, but turning one off leaves the other unchanged.
                    if (_blurEffect.BlurType != BlurEffectType.NoBlur)
                    {
                        _isBlurActive = true;
                        _isDofActive = false;
                    }
                    else
                    {
                        _isBlurActive = false;
                    }
                }
            });
        }

        public void SetDofEffect(Bitmap segmentationMask, uint blurLevel, DofBlurMode blurMode, double quality)
        {
            LockAndNotify(() =>
            {
                _blurBackgroundLevel = blurLevel;
                // The segmentation mask is stored as a reference, not cloned, unlike the
                // colour-pop mask.
                _blurSegmentationMask = segmentationMask;
                _blurBackgroundBlurMode = blurMode;
                _blurBackgroundBlurQuality = quality;

                if (_blurBackgroundBlurMode != DofBlurMode.Off)
                {
                    _isDofActive = true;
                    _isBlurActive = false;
                }
                else
                {
                    _isDofActive = false;
                }
            });
        }

        public void Wakeup()
        {
            try
            {
                _incomingEvent.Set();
            }
            catch (ObjectDisposedException)
            {
                // Run has already exited and released the event, so there is no worker to wake.
            }
        }

        private void Lock(Action func)
        {
            lock (_lock) func();
        }

        private void LockAndNotify(Action func)
        {
            Lock(func);
            Wakeup();
        }

        /// <summary>
        /// Blocks until aborted, so it must run on its own thread. The stages and the renderer are
        /// always disposed on the way out, whether by abort or by another exception.
        /// </summary>
        public void Run()
        {
            try
            {
                DoRun();
            }
            catch (FiltersPipelineAborted)
            {
                // nop, dispose
            }
            finally
            {
                DoDispose();
            }
        }

        private void DoRun()
        {
            // Each pass takes a snapshot of the settings, renders, then raises events. Abort is
            // checked between the steps, so an abort throws and skips the remaining steps of that
            // pass.
            while (!_abort)
            {
                _incomingEvent.WaitOne();
                ThrowIfAbort();
                UpdateStageData();
                ThrowIfAbort();
                RenderPipeline();
                ThrowIfAbort();
                FireImageReady();
                ThrowIfAbort();
            }
        }

        private void FireImageReady()
        {
            if (ImageReady != null)
            {
                // Raised on the worker thread, and the pipeline keeps rendering into this same
                // bitmap, so handlers must copy it or use it before the next render.
                ImageReady(_outputBitmap);
            }
            FireProcessingReady();
        }

        private void FireProcessingReady()
        {
            if (ProcessingIsReady != null)
            {
                ProcessingIsReady(this, EventArgs.Empty);
            }
        }

        private void RenderPipeline()
        {
            lock (_cloneLock)
            {
                _bitmapRenderer.Source = _finalStage.Prepare();
                // Blocks the worker until the render finishes, so the bitmap is complete before
                // the events fire.
                _bitmapRenderer.RenderAsync().AsTask().Wait();
            }
        }

        private void UpdateStageData()
        {
            // Holding _lock makes the stages see one consistent set of settings, never a mix of an
            // old and a new setter call.
            lock (_lock)
            {
                _autofixStage.SetAutofix(_autoEnhance);
                _effectsStage.SetEffect(_effectType);
                _adjustStage.SetAdjust(_adjustValues);
                _clarityStage.SetClarityLevel(_adjustValues.Clarity);
                _blurBackgroundStage.SetSegmentationMask(_blurSegmentationMask);
                _blurBackgroundStage.SetBlurLevel(_blurBackgroundLevel);
                _blurBackgroundStage.SetBlurQuality(_blurBackgroundBlurQuality);
                _blurBackgroundStage.SetBlurMode(_blurBackgroundBlurMode);
                _blurStage.SetBlurEffect(_blurEffect);

                // Enabled flags are set after each stage's parameters, so a stage is switched on
                // only with its current settings in place.
                _blurBackgroundStage.Enabled = _isDofActive;
                _blurStage.Enabled = _isBlurActive;

                _redEyeStage.SetRedEye(_selectedAreas);
                _colorPopStage.SetMask(_colorPopMask);
            }
        }

        private void ThrowIfAbort()
        {
            if (_abort)
            {
                throw new FiltersPipelineAborted();
            }
        }

        public void Dispose()
        {
            // Only signals the worker. The actual disposal happens in DoDispose when Run exits.
            LockAndNotify(() => _abort = true);
        }

        private void DoDispose()
        {
            // Called only from Run's finally, after the worker has stopped using any of these.
            _incomingEvent.Dispose();
            _bitmapRenderer.Dispose();
            _redEyeStage.Dispose();
            _autofixStage.Dispose();
            _colorPopStage.Dispose();
            _blurBackgroundStage.Dispose();
            _blurStage.Dispose();
            _combinedBlurStage.Dispose();
            _effectsStage.Dispose();
            _clarityStage.Dispose();
            _adjustStage.Dispose();
            // _finalStage is the same object as _adjustStage, so it receives Dispose twice.
            _finalStage.Dispose();
        }

        [NotNull]
        public async Task<IImageProvider> CreatePipelineBlueprintAsync([NotNull] IImageProvider source,
            Size imageSize, CancellationToken token)
        {
            return await Task.Run(() =>
            {
                lock (_cloneLock)
                {
                    // Pushes the current settings into the stages outside the worker loop, so the
                    // blueprint matches what the preview shows.
                    UpdateStageData();
                    try
                    {
                        lock (_lock)
                        {
                            var stage = GetLastStage();
                            // Blocking on .Result wraps failures in AggregateException. A cancellation
                            // yields null despite the NotNull attribute, and other errors are
                            // rethrown.
                            return stage
                                .CreateBlueprintAsync(source, imageSize, token)
                                .Result;
                        }
                    }
                    catch (AggregateException e)
                    {
                        if (e.InnerException is TaskCanceledException)
                        {
                            return null;
                        }
                        throw;
                    }
                }
            }, token);
        }

        [NotNull]
        private Stage GetLastStage()
        {
            return _finalStage;
        }

        internal Bitmap GetColorpopBaseProviderBitmap()
        {
            lock (_cloneLock)
            {
                return _autofixStage.GetCachedBitmap().SafeClone();
            }
        }
    }
}
