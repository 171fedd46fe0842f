using System.Windows.Controls;

namespace Lumia.CreativeStudio.ViewModel.IoC
{
    /// <summary>
    /// Base of the editor's controls: before the control's own constructor runs, the properties
    /// its classes declare are filled from the app's container (see
    /// Container.InjectFromApplication).
    /// </summary>
    public class InjectableUserControl : UserControl
    {
        protected InjectableUserControl()
        {
            Container.InjectFromApplication(this, typeof(InjectableUserControl));
        }
    }
}
