namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Flash state that is visualized to user
    /// </summary>
    public enum FlashUI
    {
        /// <summary>
        /// The Flash is off [The camera never uses flash]
        /// </summary>
        Off = 0,

        /// <summary>
        /// The Flash is on [The camera always uses flash]
        /// </summary>
        On = 1,

        /// <summary>
        /// Auto [The camera automatically determines if flash needs to be used]
        /// </summary>
        Auto = 2
    }
}
