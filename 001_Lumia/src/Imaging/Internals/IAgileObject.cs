namespace Lumia.Imaging.Internals
{
    /// <summary>
    /// Marks an object that may be used from any thread.
    /// </summary>
    internal interface IAgileObject
    {
    }
}
