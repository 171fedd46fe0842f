using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.L10n.Resx;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Applies one colour filter at a time. Selecting the active filter a second time switches back
    /// to the original image.
    /// </summary>
    public class FiltersViewModel : ViewModelBase
    {
        /// <summary>
        /// The setter ignores an unchanged value, so the filter is not re-applied and the name is
        /// not shown again when it is set to the same effect.
        /// </summary>
        public EffectType EffectType
        {
            get { return Ctx.ImageAdjust.Effect; }
            private set
            {
                if (Ctx.ImageAdjust.Effect != value)
                {
                    Ctx.ImageAdjust.Effect = value;
                    ApplyNewFilter(value);
                    OnPropertyChanged("EffectType");
                }
            }
        }

        public void OnEffectSelection(EffectType effectSelection)
        {
            // Tapping the filter that is already applied toggles it off. Tapping Original while
            // Original is active does nothing, because the setter ignores it.
            if (EffectType == effectSelection && EffectType != EffectType.NoEffect)
            {
                EffectType = EffectType.NoEffect;
            }
            else
            {
                EffectType = effectSelection; 
            }
        }

        /// <summary>
        /// Busy is started before the pipeline call, so the indicator is showing while the new
        /// effect renders.
        /// </summary>
        private void ApplyNewFilter(EffectType newEffect)
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);
            ShowToolName(newEffect);
            FiltersPipelineController.SetEffect(newEffect);
        }

        /// <summary>
        /// Effect types not listed here are applied without showing a name.
        /// </summary>
        private void ShowToolName(EffectType id)
        {
            switch (id)
            {
                case EffectType.NoEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterOriginalText);
                    break;
                case EffectType.VividEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterVividText);
                    break;
                case EffectType.RetrotoneEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterRetrotoneText);
                    break;
                case EffectType.BlackAndWhiteEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterBWText);
                    break;
                case EffectType.IndoorEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterIndoorText);
                    break;
                case EffectType.SunsetEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterSunsetText);
                    break;
                case EffectType.WarmCaressEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterWarmCaressText);
                    break;

                case EffectType.RetroCoolEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterRetroCoolText);
                    break;

                case EffectType.BlackWhiteStrongEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterBWStrongText);
                    break;

                case EffectType.BlackWhiteAntiqueEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterBWAntiqueText);
                    break;

                case EffectType.NightlifeEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterNightlifeText);
                    break;

                case EffectType.OpalEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterOpalText);
                    break;

                case EffectType.SeashellEffect:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterSeashellText);
                    break;
            }
        }
    }
}
