using System;
using System.Threading.Tasks;

using Windows.Storage;

namespace Lumia.CaptureFramework.Lenses
{
	// Base class for lenses which produce video stream.
	public abstract class VideoLens : Lens, IVideoLens
	{
		public int CaptureSettingId { get; set; }
		public IStorageFile File { get; set; }
		public bool FrameDropEventEnabled { get; set; }

		public event EventHandler FileSizeThresholdEvent;

		protected void TriggerFileSizeThresholdEvent()
		{
            // Handlers run on a thread-pool task, so the caller is not blocked and handlers must
            // not assume the capture thread.
            Task.Run(() => 
			{
				if (FileSizeThresholdEvent != null) 
				    	FileSizeThresholdEvent(this, null);
			});
		}
	}
}
