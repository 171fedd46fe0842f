// Stand-in for the phone's camera namespace (Windows.Phone.Media.Capture), which the capture framework imports: its flash state.
namespace Windows.Phone.Media.Capture
{
    public enum FlashState
    {
        Auto,
        On,
        Off,
    }
}
