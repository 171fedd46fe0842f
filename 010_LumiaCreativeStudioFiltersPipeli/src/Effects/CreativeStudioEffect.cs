using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.CreativeStudio.FiltersPipeline.Extras;
using Lumia.CreativeStudio.FiltersPipeline.Extras.Layers;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Artistic;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Base class for layered looks. A subclass fills LayerList in its constructor, and the list is
    /// rendered against the source for each request.
    /// </summary>
    abstract class CreativeStudioEffect
    {
        public enum Filters
        {
            CopperCurvesFilter,
            ColdCurvesFilter,
            IndoorCurvesFilter,
            LoSatWarmCurvesFilter,
            NeonCurvesFilter,
            SunsetCurvesFilter,
            VividCurvesFilter
        }

        public enum LookupImages
        {
            ColdVignette,
            LoSatWarmVignette,
            RetrotoneVignette,
            SunsetVignette,
            VividVignette,
        }

        protected LayerList LayerList = new LayerList();

        protected CreativeStudioEffect()
        {
        }

        internal virtual Task<IImageProvider> GetEffectAsync(IImageProvider source, Size sourceSize, Size renderSize)
        {
            // The source info is awaited before the layers are built. If that step faults or is
            // cancelled, the continuation is cancelled and the returned task ends as cancelled.
            return source.GetInfoAsync()
                .AsTask().ContinueWith(t => LayerList.ToImageProvider(source, sourceSize, renderSize).AsTask(), TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
        }

        public virtual void Dispose()
        {
            DisposableHelper.TryDisposeAndSetToNull(ref LayerList);
        }

        internal static Func<LayerResolveContext, Task<IImageProvider>> GetLookupImage(LookupImages lookupImage)
        {
            // A deferred factory, so the lookup image is loaded at the render size of each request
            // rather than once.
            return context => GetLookupImage(lookupImage, context.RenderSize);
        }

        internal static async Task<IFilter> GetFilter(Filters filter)
        {
            return await CreateFilterTask(filter);
        }

        private static Task<IImageProvider> GetLookupImage(LookupImages lookupImage, Size imageSize)
        {
            var task = CreateLookup(lookupImage).GetAsync(imageSize);
            // ConfigureAwait here has no effect on the returned task. Only a caller's own await
            // decides where it resumes.
            task.ConfigureAwait(false);
            return task;
        }

        private static Task<IFilter> CreateFilterTask(Filters filter)
        {
            Task<IFilter> task;
            switch (filter)
            {
                case Filters.CopperCurvesFilter:
                    task = new LookupCurves("Images\\coppertable.bmp").GetFilterAsync();
                    break;
                case Filters.ColdCurvesFilter:
                    task = new LookupCurves("Images\\cold_table.bmp").GetFilterAsync();
                    break;
                case Filters.IndoorCurvesFilter:
                    task = new LookupCurves("Images\\indoor_table.bmp").GetFilterAsync();
                    break;
                case Filters.LoSatWarmCurvesFilter:
                    task = new LookupCurves("Images\\losat_table.bmp").GetFilterAsync();
                    break;
                case Filters.NeonCurvesFilter:
                    task = new LookupCurves("Images\\neon_table.bmp").GetFilterAsync();
                    break;
                case Filters.SunsetCurvesFilter:
                    task = new LookupCurves("Images\\sunset_table.bmp").GetFilterAsync();
                    break;
                case Filters.VividCurvesFilter:
                    // The vivid table is the only one built with the extra 1.03 argument.
                    task = new LookupCurves("Images\\vivid_table.bmp", 1.03).GetFilterAsync();
                    break;
                default:
                    // Enum values that are not mapped here throw, so any new enum value needs a
                    // matching case.
                    throw new ArgumentOutOfRangeException("filter");
            }
            task.ConfigureAwait(false);
            return task;
        }

        private static LookupImage CreateLookup(LookupImages lookupImage)
        {
            switch (lookupImage)
            {
                case LookupImages.ColdVignette:
                    return new LookupImage("Images\\cold_vignette.png");
                case LookupImages.LoSatWarmVignette:
                    return new LookupImage("Images\\losat_vignette.jpg");
                case LookupImages.RetrotoneVignette:
                    return new LookupImage("Images\\retrotone_vignette_gray.png");
                case LookupImages.SunsetVignette:
                    return new LookupImage("Images\\sunset_vignette.png");
                case LookupImages.VividVignette:
                    return new LookupImage("Images\\vivid_vignette2.bmp");
                default:
                    throw new ArgumentOutOfRangeException("lookupImage");
            }
        }
    }
}
