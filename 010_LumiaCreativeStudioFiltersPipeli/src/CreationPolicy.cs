namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Whether an effect is made anew or taken from those made before.
    /// </summary>
    internal enum CreationPolicy
    {
        NewInstance,
        NewOrExistingInstance,
    }
}
