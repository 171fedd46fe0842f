using System.Collections.Generic;
using Lumia.Metadata.Jpeg;

namespace Lumia.Metadata.Interface
{
    /// <summary>
    /// Helpers for locating and building JPEG markers inside raw image bytes.
    /// </summary>
    public interface IJpegHelper
    {
        Marker FindMatchingApp1Marker(string header, List<Marker> markerList, byte[] data);
        Marker ParseNextMarker(byte[] data, int index);
        List<Marker> GetMarkersFromJpegData(byte[] data);
        byte[] FormMarker(string name, byte value, byte[] data);
        int GetStartOfMarkerIndex(byte[] data, int index);
    }
}
