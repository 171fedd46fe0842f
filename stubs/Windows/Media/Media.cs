// Stand-in for the Windows Runtime media extension interfaces (Windows.Media, Windows.Media.Core).
namespace Windows.Media
{
    public interface IMediaExtension
    {
    }

    /// <summary>
    /// What a custom media sink of the stand-ins takes: each encoded video frame of a recording, then the end.
    /// </summary>
    internal interface IFrameSink
    {
        void WriteFrame(byte[] frame);

        void Close();
    }
}

namespace Windows.Media.Core
{
    public interface IMediaSource
    {
    }
}
