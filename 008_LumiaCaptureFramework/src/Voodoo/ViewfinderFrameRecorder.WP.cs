using System;
using Lumia.CaptureFramework.Cameras;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Lumia.CaptureFramework.Voodoo
{
    public class ViewfinderFrameRecorder : IViewfinderFrameRecorder
    {
        private Native.Imaging.Preview.PreviewRecorder m_recorder;
        
        public bool IsOpen { get; set; }

        public void Open(ICamera camera)
        {
            m_recorder = DataAccessor.Instance.GetPreviewRecorderService(camera);
            // IsOpen is set even if the service returned null.
            IsOpen = true;
        }

        /// <summary>
        /// Close does not clear m_recorder, so later Start, Stop or Save calls still reach the old
        /// recorder.
        /// </summary>
        public void Close()
        {
            DataAccessor.Instance.StopPreviewRecorder();
            IsOpen = false;
        }

        public void StartRecording()
        {
            // Start, stop and save do nothing when no recorder was obtained, so calling them
            // before Open is silently ignored rather than throwing.
            if (m_recorder != null)
            {
                m_recorder.StartRecording();
            }
        }
        
        public void StopRecording()
        {
            if (m_recorder != null)
            {
                m_recorder.StopRecording();
            }
        }
        
        public async Task SaveAsync(String videoFilename, String thumbnailFilename, int rotationAngle)
        {
            if (m_recorder != null)
            {
                await m_recorder.SaveAsync(videoFilename, thumbnailFilename, rotationAngle);
            }
        }
    }
}
