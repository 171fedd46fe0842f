using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Voodoo
{
    /// <summary>
    /// Enables dynamic estimation of viewfinder capture properties.
    /// </summary>
    public enum EstimatedPropertyType
    {
        /// <summary>
        /// Indicates that default estimation based of EVC, Time and Iso values will be used.
        /// </summary>
        Default,

        /// <summary>
        /// Indicates that only Iso property will be estimated.
        /// </summary>
        Iso,

        /// <summary>
        /// Indicates that only Exposure time property will be estimated.
        /// </summary>
        ExposureTime,

        /// <summary>
        /// Indicates that only ExposureCompensation property will be estimated.
        /// </summary>
        ExposureCompensation,
    }

    /// <summary>
    /// The ICapturePropertyEstimator interface provides an ability to estimate capture properties at each viewfinder frame.
    /// Capture properties, such as iso, exposure compensation and exposure time are driven by a light sensor while viewfinder focus is on.
    /// This class must be opened against the camera in order to get any estimations. Newly opened Camera resets prior EstimatedPropertyType to Default value.
    /// </summary>
    public interface ICapturePropertyEstimator
    {
        /// <summary>
        /// Gets current property estimation for Iso (e.g. 200).
        /// This value is updated on every viewfinder refresh.
        /// To make sure that the value is not random, close to zero value, make sure that EstimatedPropertyType is not Default.
        /// </summary>
        uint EstimatedIso { get; }

        /// <summary>
        /// Gets current property estimation for exposure time in using microseconds (e.g. 1000 == 1/1000 sec).
        /// This value is updated on every viewfinder refresh.
        /// To make sure that the value is not random, close to zero value, make sure that EstimatedPropertyType is not Default.
        /// </summary>
        uint EstimatedExposureTime { get; }

        /// <summary>
        /// Gets current property estimation for exposure compensation.
        /// This value is updated on every viewfinder refresh.
        /// To make sure that the value is not random, close to zero value, make sure that EstimatedPropertyType is not Default.
        /// </summary>
        double EstimatedExposureCompensation { get; }

        /// <summary>
        /// Gets value indicating if Voodoo estimator has been opened.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Opens estimator against this camera. Starts tracking specific properties at each viewfinder frame. Changes viewfinder settings to CaptureSetting.
        /// </summary>
        /// <param name="camera">Camera instance.</param>
        void Open(ICamera camera);

        /// <summary>
        /// Closes the estimator by releasing camera reference and switching back viewfinder settings to Preview mode. Resets EstimatedPropertyType to Default.
        /// </summary>
        void Close();

        /// <summary>
        /// Sets new effective estimation type for properties like Iso, Exposure time and ExposureCompensation
        /// </summary>
        /// <param name="type">New estimation type. Use Default to track all supported properties.</param>
        void SetEstimationType(EstimatedPropertyType type);
    }
}
