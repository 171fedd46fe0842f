using System;
using Windows.Devices.Sensors;

namespace Lumia.CameraApp.Utils
{
    public static class OrientationProvider
    {
        public static PageOrientation GetPageOrientationFromAccelerometer()
        {
            Accelerometer accelerometer = Accelerometer.GetDefault();
            // The reading comes from the default accelerometer, with no check for a device that
            // lacks one.
            AccelerometerReading reading = accelerometer.GetCurrentReading();

            // Atan2(Y, X) gives radians in the range -π to π; within 45 degrees of +X means
            // landscape right, and beyond 135 degrees means landscape left.
            double tilt = Math.Atan2(reading.AccelerationY, reading.AccelerationX);

            // Any tilt outside the two landscape cones falls back to portrait up, so a device held
            // upside down also counts as portrait.
            PageOrientation pageOrientation = PageOrientation.PortraitUp;
            if (tilt < 45.0f * Math.PI / 180 && tilt > -45.0f * Math.PI / 180)
            {
                pageOrientation = PageOrientation.LandscapeRight;
            }
            else if (tilt > 135.0f * Math.PI / 180 || tilt < -135.0f * Math.PI / 180)
            {
                pageOrientation = PageOrientation.LandscapeLeft;
            }

            return pageOrientation;
        }
    }
}
