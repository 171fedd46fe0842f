using System.Resources;

namespace Lumia.CreativeStudio.L10n.Resx
{
    /// <summary>
    /// The photo editor's strings, from its string resources (AppResources.resx).
    /// </summary>
    public class AppResources
    {
        private static readonly ResourceManager s_resources = new ResourceManager("Lumia.CreativeStudio.L10n.Resx.AppResources", typeof(AppResources).Assembly);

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
    }
}
