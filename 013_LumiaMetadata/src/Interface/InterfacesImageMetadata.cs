using Lumia.Metadata.Jpeg;
using System.Collections.Generic;
using Windows.Foundation;

namespace Lumia.Metadata.Interface
{
    /// <summary>
    /// Settings read back from an opened picture, obtained through MetadataService.GetMetadata
    /// after Initialize.
    /// </summary>
    public interface IImageMetadata
    {
        Dictionary<string, string> Filters { get; }
        Dictionary<string, string> BlurValues { get; }
        Dictionary<string, string> DepthOfFieldValues { get; }
        Dictionary<string, string> ColorPop { get; }

        byte[] ColorpopMask { get; }
        byte[] DofMask { get; }
        Size ImageSize { get; }
        StoredROI CurrentROI { get; }
        StoredROI OriginalROI { get; }
        string Effect { get; }
        string RedEyes { get; }
        bool AutoFix { get; }
        ushort ExifFlag { get; }
        bool IsRotated { get; }
        bool HasParsingError { get; }
        bool ContainsEditDetection { get; }
    }

    /// <summary>
    /// Restricted view for master files, exposing only size and the current and original crop
    /// regions.
    /// </summary>
    public interface IMasterImageMetadata
    {
        Size ImageSize { get; }
        StoredROI CurrentROI { get; }
        StoredROI OriginalROI { get; }
    }
}
