using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.ViewModel.IoC
{
    /// <summary>
    /// Base of the editor's pages: before the page's own constructor runs, the properties its
    /// classes declare are filled from the app's container (see Container.InjectFromApplication).
    /// </summary>
    public class InjectablePage : PhoneApplicationPage
    {
        protected InjectablePage()
        {
            Container.InjectFromApplication(this, typeof(InjectablePage));
        }
    }
}
