using Windows.Devices.Sensors;

namespace Lumia.CameraApp.Utils
{
    public static class OrientationUtils
    {
        public static bool IsLandscape(SimpleOrientation orientation)
        {
            return (orientation == SimpleOrientation.Rotated90DegreesCounterclockwise
                    || orientation == SimpleOrientation.Rotated270DegreesCounterclockwise);
        }

        public static bool IsPortrait(SimpleOrientation orientation)
        {
            return (orientation == SimpleOrientation.NotRotated
                    || orientation == SimpleOrientation.Rotated180DegreesCounterclockwise);
        }

        public static int GetTargetAngle(SimpleOrientation currentOrientation, SimpleOrientation targetOrientation)
        {
            var currentAngle = GetAngleFromOrientation(currentOrientation);
            var targetAngle = GetAngleFromOrientation(targetOrientation);

            int diff = targetAngle - currentAngle;
            // C# % keeps the sign of the dividend, so a diff below -180 lands outside -180 to 180:
            // current 270 and target 0 gives -450 % 360 = -90, then -270, and the final angle is
            // 0.
            diff = ((diff + 180) % 360) - 180; // -180 to 180
            // The result can go beyond 0 to 360, e.g. current 0 and target 270 gives diff 90 and a
            // final angle of 450.
            int newTargetAngle = currentAngle + diff;
            // Keep target angle acute/approved angle in case where there is a jump from 0 to 360
            // degree angle -> when target is 90 degree angle and current is 270 degree angle -> 450
            // degree angle. And when current was 350 and target is 90 degree angle => target was 370
            // which won't creat any change.
            if (newTargetAngle == 0)
            {
                // Either keep 0 degree angle or set angle to 360 in case where device was moving from
                // 360 to 0 degree angle. This prevent type of action where ui is rotating for a whole
                // round through pictures orientation.
                if (currentAngle > 180)
                {
                    // Moving to 360 degre angle
                    return 360;
                }
            }

            return newTargetAngle;
        }

        /// <summary>
        /// These angles are in UI rotation space, so upright portrait maps to 270 and not to 0.
        /// </summary>
        public static int GetAngleFromOrientation(SimpleOrientation orientation)
        {
            int angle = 0;
            switch (orientation)
            {
                case SimpleOrientation.NotRotated:
                    angle = 270;
                    break;
                case SimpleOrientation.Rotated90DegreesCounterclockwise:
                    angle = 0;
                    break;
                case SimpleOrientation.Rotated180DegreesCounterclockwise:
                    angle = 90;
                    break;
                case SimpleOrientation.Rotated270DegreesCounterclockwise:
                    angle = 180;
                    break;
                // Face-up, face-down and any unknown value map to 0, which is the same angle as
                // rotated 90 degrees counterclockwise.
                default: break;
            }
            return angle;
        }

        /// <summary>
        /// This is true for the four upright orientations and false for face-up or face-down.
        /// </summary>
        public static bool IsVerticalPlaneOrientation(SimpleOrientation orientation)
        {
            var verticalPlaneOrientation = false;

            switch (orientation)
            {
                case SimpleOrientation.NotRotated:
                case SimpleOrientation.Rotated90DegreesCounterclockwise:
                case SimpleOrientation.Rotated180DegreesCounterclockwise:
                case SimpleOrientation.Rotated270DegreesCounterclockwise:
                    verticalPlaneOrientation = true;
                    break;
                default: break;
            }

            return verticalPlaneOrientation;
        }
    }
}
