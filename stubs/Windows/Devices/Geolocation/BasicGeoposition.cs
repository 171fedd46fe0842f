// Stand-in for the Windows Runtime geographic position (Windows.Devices.Geolocation.BasicGeoposition).
namespace Windows.Devices.Geolocation
{
    /// <summary>
    /// A position in degrees: latitude north of the equator and longitude east of Greenwich positive.
    /// </summary>
    public struct BasicGeoposition
    {
        public double Latitude;

        public double Longitude;
    }
}
