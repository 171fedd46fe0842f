using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses
{
	// Lens for stereo video capture.
	public class StereoVideoLens : VideoLens, IStereoVideoLens
	{
		public bool SurroundCapture { get; set; }

		public event EventHandler FrameDropOccurredEvent;

        /// <summary>
        /// The camera argument is ignored and every lifecycle method returns without doing
        /// anything.
        /// </summary>
        public StereoVideoLens(ICamera camera)
		{
		}

		public async override Task InitializeAsync()
		{
		}

		public async override Task StartCapturingAsync()
		{
		}

		public async override Task StopCapturingAsync()
		{
		}

		public async override Task UnloadAsync()
		{
		}

		/// <summary>
		/// Async void returns before completion and exceptions cannot be awaited by the caller.
		/// </summary>
		public async override void Dispose()
		{
		}
	}
}
