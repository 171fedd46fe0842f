using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Lumia.AppTk.Framework.MVVM;
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Lumia.CameraApp.L10n;
using Lumia.MagicEdit.ViewModels;
using Lumia.MagicEdit.Utils;

namespace Lumia.MagicEdit.Pages
{
    [PageExport(typeof(PostSaveViewModel), "/Pages")]
    public partial class PostSavePage : PageBase
    {
        /// <summary>
        /// Displays the saved picture; all logic lives in PostSaveViewModel.
        /// </summary>
        public PostSavePage()
        {
            InitializeComponent();
        }
    }
}
