// Stand-in for the phone's sensors (Windows.Devices.Sensors): the phone is held upright and still.
namespace Windows.Devices.Sensors
{
    public enum SimpleOrientation
    {
        NotRotated,
        Rotated90DegreesCounterclockwise,
        Rotated180DegreesCounterclockwise,
        Rotated270DegreesCounterclockwise,
    }

    public sealed class Accelerometer
    {
        private static readonly Accelerometer s_default = new Accelerometer();

        private Accelerometer()
        {
        }

        public static Accelerometer GetDefault()
        {
            return s_default;
        }

        /// <summary>
        /// Gravity alone, straight down the upright phone: 0 g across, -1 g along it.
        /// </summary>
        public AccelerometerReading GetCurrentReading()
        {
            return new AccelerometerReading(0, -1);
        }
    }

    public sealed class AccelerometerReading
    {
        internal AccelerometerReading(double accelerationX, double accelerationY)
        {
            AccelerationX = accelerationX;
            AccelerationY = accelerationY;
        }

        /// <summary>
        /// In g.
        /// </summary>
        public double AccelerationX { get; }

        /// <summary>
        /// In g.
        /// </summary>
        public double AccelerationY { get; }
    }
}
