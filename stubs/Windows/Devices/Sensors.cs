// Stand-in for the phone's orientation sensor types (Windows.Devices.Sensors).
namespace Windows.Devices.Sensors
{
    public enum SimpleOrientation
    {
        NotRotated,
        Rotated90DegreesCounterclockwise,
        Rotated180DegreesCounterclockwise,
        Rotated270DegreesCounterclockwise,
    }
}
