namespace Lumia.CameraApp.Utils
{
    public class UIConstants
    {
        public const double VIEWFINDER_UI_CONTROL_SCALING_FACTOR = 0.8;
    }
}
