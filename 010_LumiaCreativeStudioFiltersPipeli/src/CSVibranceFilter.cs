using Windows.Foundation;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Positive levels boost vibrance, and negative levels desaturate through a hue/saturation
    /// filter. Only one of the two filters is active at a time.
    /// </summary>
    internal class CSVibranceFilter : IFilter
    {
        private const double VibranceScalingFactor = 1.6;

        private readonly VibranceFilter _vibranceFilter;
        private readonly HueSaturationFilter _deSaturationFilter;
        private double _level;
        private IFilter _activeFilter;

        public CSVibranceFilter()
        {
            _vibranceFilter = new VibranceFilter
                              {
                                  Level = 0
                              };

            _deSaturationFilter = new HueSaturationFilter
                                  {
                                      Saturation = 0
                                  };
            _activeFilter = _vibranceFilter;
        }

        public double Level
        {
            get { return _level; }
            set
            {
                // Unchanged values return early, so the inner filters are only reconfigured when
                // the level really changes.
                if (_level != value)
                {
                    _level = value;
                    UpdateLevel();
                }
            }
        }

        private void UpdateLevel()
        {
            if (Level >= 0)
            {
                // Positive levels are scaled by 1.6, so Level 0.5 gives a vibrance of 0.8.
                _vibranceFilter.Level = Level * VibranceScalingFactor;
                _deSaturationFilter.Saturation = 0;
                _activeFilter = _vibranceFilter;
            }
            else
            {
                _vibranceFilter.Level = 0;
                // A negative level is passed straight through as the saturation, so -1 gives full
                // desaturation.
                _deSaturationFilter.Saturation = Level;
                _activeFilter = _deSaturationFilter;
            }
        }

        /// <summary>
        /// All three IFilter calls forward to whichever filter is active at the moment, so changing
        /// Level between Prepare and Apply switches the filter in between.
        /// </summary>
        public IAsyncAction PrepareAsync()
        {
            return _activeFilter.PrepareAsync();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            _activeFilter.Apply(filterEffect);
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return _activeFilter.Lock(renderRequest);
        }
    }
}
