// Stand-in for the display request namespace (Windows.System.Display), which the capture framework imports: a headless display stays on.
namespace Windows.System.Display
{
    public sealed class DisplayRequest
    {
    }
}
