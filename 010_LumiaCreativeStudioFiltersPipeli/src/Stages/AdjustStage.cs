namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using Lumia.Imaging;
    using Lumia.Imaging.Adjustments;
    using Windows.Foundation;

    /// <summary>
    /// Combines vibrance, shadows, brightness and colour tone into one FilterEffect, and leaves out
    /// any filter whose value is zero.
    /// </summary>
    [SuppressMessage("TodoComment", "CR009:TodoCommentMessage")]
    public sealed class AdjustStage : FollowingStage
    {
        private readonly AdjustValuesStruct _adjustValues;
        private readonly CurvesFilter _shadowsFilter;
        private readonly CurvesFilter _brightnessFilter;
        private readonly TemperatureAndTintFilter _colorToneFilter;
        private readonly CSVibranceFilter _vibranceFilter;
        private readonly FilterEffect _adjustEffect;
        /// <summary>
        /// These selectors line up by index with _allFilters and with the creators in
        /// GetNewFiltersInUse, so all three lists must keep the same order.
        /// </summary>
        private readonly Func<AdjustValuesStruct, double>[] _adjustValueFuncs;
        private readonly IFilter[] _allFilters;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdjustStage" /> class.
        /// </summary>
        public AdjustStage(Stage parent)
            : base(parent)
        {
            _adjustValues = new AdjustValuesStruct();
            _adjustEffect = new FilterEffect();
            _shadowsFilter = CreateShadowsFilter();
            _brightnessFilter = CreateBrightnessFilter();
            _colorToneFilter = CreateColorToneFilter();
            _vibranceFilter = CreateVibranceFilter();
            // The order here is the order in which the filters are applied.
            _allFilters = new IFilter[] {_vibranceFilter, _shadowsFilter, _brightnessFilter, _colorToneFilter};
            Func<AdjustValuesStruct, double> vibranceValueSelector = values => values.Vibrance;
            Func<AdjustValuesStruct, double> shadowsValueSelector = values => values.Shadows;
            Func<AdjustValuesStruct, double> brightnessValueSelector = values => values.Brightness;
            Func<AdjustValuesStruct, double> colorToneValueSelector = values => values.ColorTone;
            _adjustValueFuncs = new[]
            {
                vibranceValueSelector, shadowsValueSelector, brightnessValueSelector, colorToneValueSelector
            };
        }

        public void SetAdjust(AdjustValuesStruct adjustValues)
        {
            // Values are copied into the held struct instead of storing the caller's instance, so
            // later changes by the caller do not alter this stage.
            if (_adjustValues != adjustValues)
            {
                adjustValues.CopyTo(_adjustValues);
                SetDirty();
            }
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            // When every value is at its default the stage is skipped and the parent image passes
            // through.
            if (!_adjustValues.IsDefaultValues())
            {
                // Filter settings are refreshed before the filter list is rebuilt, so the effect
                // renders with current values.
                UpdateAdjustementsToFilters(_adjustValues);
                UpdateAdjustEffect(source, _adjustEffect);
                return _adjustEffect;
            }

            return source;
        }

        protected internal override Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (!_adjustValues.IsDefaultValues())
            {
                // The blueprint gets new filters, created from the values held when it is built,
                // so full-size output never shares the preview filters.
                FilterEffect effect = new FilterEffect(source)
                {
                    Filters = GetNewFiltersInUse()
                };
                return Task.FromResult((IImageProvider)effect);
            }

            return Task.FromResult(source);
        }

        private IEnumerable<IFilter> GetNewFiltersInUse()
        {
            Func<IFilter>[] filterCreators =
            {
                CreateVibranceFilter,
                CreateShadowsFilter,
                CreateBrightnessFilter,
                CreateColorToneFilter
            };

            IEnumerable<IFilter> filters = _adjustValueFuncs.Zip(
                filterCreators,
                (valueFunc, filterCreator) =>
                {
                    // A value of exactly zero drops its filter, so a list with only brightness at
                    // 0.3 yields just the brightness filter.
                    if (valueFunc(_adjustValues) == 0)
                    {
                        return null;
                    }

                    return filterCreator();
                });

            // The query is deferred, so it reads _adjustValues when enumerated, not when this
            // method returns.
            var actualFilters = filters.Where(filter => filter != null);

            return actualFilters;
        }

        private void UpdateAdjustEffect(IImageProvider source, IFilterEffect filterEffect)
        {
            filterEffect.Source = source;
            filterEffect.Filters = GetFiltersInUse();
        }

        private IEnumerable<IFilter> GetFiltersInUse()
        {
            IEnumerable<IFilter> filters = _adjustValueFuncs.Zip(_allFilters, (valueFunc, filter) =>
            {
                if (valueFunc(_adjustValues) == 0)
                {
                    return null;
                }

                return filter;
            });

            var actualFilters = filters.Where(filter => filter != null);

            return actualFilters;
        }

        private void UpdateAdjustementsToFilters(AdjustValuesStruct adjustValues)
        {
            _shadowsFilter.SetCurve(EffectsManager.GenerateShadowsCurve(adjustValues.Shadows));
            _brightnessFilter.SetCurve(EffectsManager.GenerateBrightnessCurve(adjustValues.Brightness));
            // These two read the field, while the curves above read the argument; both are the
            // same object when called from prepare.
            _colorToneFilter.Temperature = _adjustValues.ColorTone;
            _vibranceFilter.Level = _adjustValues.Vibrance;
        }

        public override void Dispose()
        {
            base.Dispose();
            _adjustEffect.Dispose();
        }

        private CurvesFilter CreateShadowsFilter()
        {
            Curve curve = EffectsManager.GenerateShadowsCurve(_adjustValues.Shadows);
            return new CurvesFilter(curve);
        }

        private CurvesFilter CreateBrightnessFilter()
        {
            Curve curve = EffectsManager.GenerateBrightnessCurve(_adjustValues.Brightness);
            return new CurvesFilter(curve);
        }

        private TemperatureAndTintFilter CreateColorToneFilter()
        {
            return new TemperatureAndTintFilter(_adjustValues.ColorTone, 0);
        }

        private CSVibranceFilter CreateVibranceFilter()
        {
            return new CSVibranceFilter { Level = _adjustValues.Vibrance };
        }
    }
}
