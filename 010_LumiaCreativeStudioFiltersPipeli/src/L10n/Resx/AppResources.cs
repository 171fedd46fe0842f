using System.Resources;

namespace Lumia.CreativeStudio.L10n.Resx
{
    /// <summary>
    /// The photo editor's strings, from its string resources (AppResources.resx).
    /// </summary>
    public class AppResources
    {
        /// <summary>
        /// Created once, on first use of the class, and shared by every getter; the ResourceManager
        /// caches the resource sets it loads, so repeated reads do not reload them. The base name
        /// must match the embedded resource's full name exactly. A mismatch does not fail here; the
        /// first getter read throws MissingManifestResourceException instead.
        /// </summary>
        private static readonly ResourceManager s_resources = new ResourceManager("Lumia.CreativeStudio.L10n.Resx.AppResources", typeof(AppResources).Assembly);

        /// <summary>
        /// Every getter below works the same way: the key is the property name, looked up on each
        /// read against the current UI culture, falling back to the neutral resources when the
        /// culture has no entry. A culture change therefore shows on the next read, with nothing to
        /// reset. A key missing from every resource set returns null rather than throwing, so
        /// renaming a property or a resx entry without the other silently yields null text.
        /// </summary>
        public static string NLNokiaCreativeStudioAspectRatio16to9Text
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAspectRatio16to9Text"); }
        }

        public static string NLNokiaCreativeStudioAspectRatio4to3Text
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAspectRatio4to3Text"); }
        }

        public static string NLNokiaCreativeStudioAspectRatio3to2Text
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAspectRatio3to2Text"); }
        }

        public static string NLNokiaCreativeStudioAspectRatio1to1Text
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAspectRatio1to1Text"); }
        }

        public static string NLNokiaCreativeStudioAspectRatioOriginalText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAspectRatioOriginalText"); }
        }

        public static string NLNokiaCreativeStudioAboutText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAboutText"); }
        }

        public static string NLNokiaCreativeStudioAdjustModuleButtonIconText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAdjustModuleButtonIconText"); }
        }

        public static string NLNokiaCreativeStudioAdjustModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAdjustModuleText"); }
        }

        public static string NLNokiaCreativeStudioAutofixText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAutofixText"); }
        }

        public static string NLNokiaCreativeStudioBlurDefaultText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurDefaultText"); }
        }

        public static string NLNokiaCreativeStudioBlurManualText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurManualText"); }
        }

        public static string NLNokiaCreativeStudioBlurModuleButtonIconText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurModuleButtonIconText"); }
        }

        public static string NLNokiaCreativeStudioBlurModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurModuleText"); }
        }

        public static string NLNokiaCreativeStudioBlurOffText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurOffText"); }
        }

        public static string NLNokiaCreativeStudioBrightnessText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBrightnessText"); }
        }

        public static string NLNokiaCreativeStudioClarityText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioClarityText"); }
        }

        /// <summary>
        /// The lookup is case-sensitive, so the mixed casing in these keys ("ColorPoP" here,
        /// "ColorPop" next, "Colorpop" below) must stay exactly as the resx spells it.
        /// </summary>
        public static string NLNokiaCreativeStudioColorPoPEditMaskText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorPoPEditMaskText"); }
        }

        public static string NLNokiaCreativeStudioColorPopEntryHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorPopEntryHintText"); }
        }

        public static string NLNokiaCreativeStudioColorPopErrorHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorPopErrorHintText"); }
        }

        public static string NLNokiaCreativeStudioColorPopModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorPopModuleText"); }
        }

        public static string NLNokiaCreativeStudioColorPopPanHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorPopPanHintText"); }
        }

        public static string NLNokiaCreativeStudioColorPopText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorPopText"); }
        }

        /// <summary>
        /// Lower-case "pop" in this key and the next one is part of the key; changing the casing
        /// breaks the lookup.
        /// </summary>
        public static string NLNokiaCreativeStudioColorpopFloodingAddHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorpopFloodingAddHintText"); }
        }

        public static string NLNokiaCreativeStudioColorpopFloodingRemoveHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColorpopFloodingRemoveHintText"); }
        }

        /// <summary>
        /// Spelled "Colour" although AdjustValuesStruct calls the value ColorTone; the key must
        /// keep the resx spelling.
        /// </summary>
        public static string NLNokiaCreativeStudioColourToneText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioColourToneText"); }
        }

        public static string NLNokiaCreativeStudioDoFAddMaskText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioDoFAddMaskText"); }
        }

        public static string NLNokiaCreativeStudioDoFBackgroundText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioDoFBackgroundText"); }
        }

        public static string NLNokiaCreativeStudioDoFEditMaskText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioDoFEditMaskText"); }
        }

        public static string NLNokiaCreativeStudioDoFForegroundText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioDoFForegroundText"); }
        }

        public static string NLNokiaCreativeStudioDoFModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioDoFModuleText"); }
        }

        public static string NLNokiaCreativeStudioDoFRemoveMaskText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioDoFRemoveMaskText"); }
        }

        public static string NLNokiaCreativeStudioFilterBWAntiqueText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterBWAntiqueText"); }
        }

        public static string NLNokiaCreativeStudioFilterBWStrongText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterBWStrongText"); }
        }

        public static string NLNokiaCreativeStudioFilterBWText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterBWText"); }
        }

        public static string NLNokiaCreativeStudioFilterIndoorText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterIndoorText"); }
        }

        public static string NLNokiaCreativeStudioFilterNightlifeText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterNightlifeText"); }
        }

        public static string NLNokiaCreativeStudioFilterOpalText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterOpalText"); }
        }

        public static string NLNokiaCreativeStudioFilterOriginalText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterOriginalText"); }
        }

        public static string NLNokiaCreativeStudioFilterRetroCoolText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterRetroCoolText"); }
        }

        public static string NLNokiaCreativeStudioFilterRetrotoneText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterRetrotoneText"); }
        }

        public static string NLNokiaCreativeStudioFilterSeashellText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterSeashellText"); }
        }

        public static string NLNokiaCreativeStudioFilterSunsetText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterSunsetText"); }
        }

        public static string NLNokiaCreativeStudioFilterVividText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterVividText"); }
        }

        public static string NLNokiaCreativeStudioFilterWarmCaressText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFilterWarmCaressText"); }
        }

        public static string NLNokiaCreativeStudioFiltersModuleButtonIconText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFiltersModuleButtonIconText"); }
        }

        public static string NLNokiaCreativeStudioFiltersModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFiltersModuleText"); }
        }

        public static string NLNokiaCreativeStudioReadyText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioReadyText"); }
        }

        public static string NLNokiaCreativeStudioRedEyeModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioRedEyeModuleText"); }
        }

        public static string NLNokiaCreativeStudioRedEyeNotFoundHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioRedEyeNotFoundHintText"); }
        }

        public static string NLNokiaCreativeStudioReframeModuleButtonIconText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioReframeModuleButtonIconText"); }
        }

        public static string NLNokiaCreativeStudioReframeModuleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioReframeModuleText"); }
        }

        public static string NLNokiaCreativeStudioRevertText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioRevertText"); }
        }

        public static string NLNokiaCreativeStudioSaveCopyText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioSaveCopyText"); }
        }

        public static string NLNokiaCreativeStudioSaveText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioSaveText"); }
        }

        public static string NLNokiaCreativeStudioShadowsText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioShadowsText"); }
        }

        public static string NLNokiaCreativeStudioVibranceText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioVibranceText"); }
        }

        public static string NLNokiaCreativeStudioBlurTiltShiftText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurTiltShiftText"); }
        }

        public static string NLNokiaCreativeStudioBlurRadialText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioBlurRadialText"); }
        }

        /// <summary>
        /// Returned as text, not as a FlowDirection value; whoever converts it must allow for null
        /// when the key is missing.
        /// </summary>
        public static string ResourceFlowDirection
        {
            get { return s_resources.GetString("ResourceFlowDirection"); }
        }

        public static string NLNokiaCreativeStudioFtuDoFTitleText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFtuDoFTitleText"); }
        }

        public static string NLNokiaCreativeStudioFtuDoFText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFtuDoFText"); }
        }

        public static string NLNokiaCreativeStudioFtuDoFStepOneText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFtuDoFStepOneText"); }
        }

        public static string NLNokiaCreativeStudioFtuDoFStepTwoText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFtuDoFStepTwoText"); }
        }

        public static string NLNokiaCreativeStudioFtuSavingText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioFtuSavingText"); }
        }

        public static string NLNokiaCreativeStudioOkButtonText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioOkButtonText"); }
        }

        public static string NLNokiaCreativeStudioRedEyeHintText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioRedEyeHintText"); }
        }

        public static string NLNokiaCreativeStudioRedEyeErrorText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioRedEyeErrorText"); }
        }

        public static string NLNokiaCreativeStudioSavingProgressText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioSavingProgressText"); }
        }

        public static string NLNokiaCreativeStudioSavingCopyProgressText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioSavingCopyProgressText"); }
        }

        public static string NLNokiaCreativeStudioSaveConfirmationText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioSaveConfirmationText"); }
        }

        public static string NLNokiaCreativeStudioSaveErrorText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioSaveErrorText"); }
        }

        public static string NLNokiaCreativeStudioAboutPageText
        {
            get { return s_resources.GetString("NLNokiaCreativeStudioAboutPageText"); }
        }
    }
}
