namespace Lumia.CaptureFramework.Cameras
{
    using System.Threading.Tasks;

    /// <summary>
    /// Finds the device's camera sensors; the properties are meaningful after ScanAsync completes.
    /// </summary>
    public interface ICameraSensorFinder
    {
        CameraSensor FrontFacingSensor { get; }

        CameraSensor BackFacingSensor { get; }

        CameraSensor DefaultSensor { get; }

        Task ScanAsync();
    }
}
