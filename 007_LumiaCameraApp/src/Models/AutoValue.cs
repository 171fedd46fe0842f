namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// A manual capture setting that is either automatic or a value the user chose.
    /// </summary>
    public class AutoValue
    {
    }
}
