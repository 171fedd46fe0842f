// Stand-in for the display request (Windows.System.Display): a headless display stays on, so requests change nothing.
namespace Windows.System.Display
{
    public sealed class DisplayRequest
    {
        public void RequestActive()
        {
        }

        public void RequestRelease()
        {
        }
    }
}
