using Lumia.CreativeStudio.L10n.Resx;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.Views
{
    /// <summary>
    /// The page the editor's and the main page's about menu items open: the app's about text and
    /// its version.
    /// </summary>
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
            TitleText.Text = AppResources.NLNokiaCreativeStudioAboutText;
            AboutText.Text = AppResources.NLNokiaCreativeStudioAboutPageText;
            VersionText.Text = typeof(AboutPage).Assembly.GetName().Version.ToString();
        }
    }
}
