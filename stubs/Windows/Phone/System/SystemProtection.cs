// Stand-in for the phone's lock state (Windows.Phone.System): the phone here is never locked.
namespace Windows.Phone.System
{
    public static class SystemProtection
    {
        public static bool ScreenLocked
        {
            get { return false; }
        }
    }
}
