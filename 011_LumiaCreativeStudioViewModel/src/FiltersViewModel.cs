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
            if (EffectType == effectSelection && EffectType != EffectType.Original)
            {
                EffectType = EffectType.Original;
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
            IsBusyViewModel.StartIsBusy(IsBusyMode.AsBackgroundTask);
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
                case EffectType.Original:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterOriginalText);
                    break;
                case EffectType.Vivid:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterVividText);
                    break;
                case EffectType.Retrotone:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterRetrotoneText);
                    break;
                case EffectType.BlackWhite:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterBWText);
                    break;
                case EffectType.Indoor:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterIndoorText);
                    break;
                case EffectType.Sunset:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterSunsetText);
                    break;
                case EffectType.WarmCaress:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterWarmCaressText);
                    break;

                case EffectType.RetroCool:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterRetroCoolText);
                    break;

                case EffectType.BWStrong:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterBWStrongText);
                    break;

                case EffectType.BWAntique:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterBWAntiqueText);
                    break;

                case EffectType.Nightlife:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterNightlifeText);
                    break;

                case EffectType.Opal:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterOpalText);
                    break;

                case EffectType.Seashell:
                    ShowToolName(AppResources.NLNokiaCreativeStudioFilterSeashellText);
                    break;
            }
        }
    }
}
