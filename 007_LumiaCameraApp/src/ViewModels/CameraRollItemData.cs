using System;

namespace Lumia.CameraApp.ViewModels
{
    /// <summary>
    /// Plain settable data for one camera roll entry; holds no logic or validation.
    /// </summary>
    public class CameraRollItemData 
    {
        public int Index { get; set; }
        public CameraRollItemType Type { get; set; }
        public string AppAction { get; set; }
        public string AppTitle { get; set; }
        public Uri AppIcon { get; set; }
        /// <summary>
        /// Set while the entry is still being processed.
        /// </summary>
        public bool IsProcessing { get; set; }
    }
}
