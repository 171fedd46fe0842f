using Lumia.CameraApp.Native;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel.Resources;
using Lumia.CameraApp.Utils;
using Lumia.MediaPortal.Base;
using Lumia.MediaPortal.Base.Media;
using Lumia.MediaPortal.ZMediaLib;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;
using AlbumUserControlInterface;
using Lumia.CameraApp.Models;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Base class for Camera Roll file item.
    /// </summary>
    public class CameraRollBasicItem : CameraRollItem
    {
        public CameraRollBasicItem(IMediaFile mediaFile, bool isLowMem = false, bool isPlayLivingImages = true)
        {
            // All the state comes from the media file; this class adds nothing else.
            InitFromMediaFile(mediaFile, isLowMem, isPlayLivingImages);
        }
    }
}
