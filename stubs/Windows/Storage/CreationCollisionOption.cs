// Stand-in for the Windows Runtime storage enums (Windows.Storage).
namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        /// <summary>
        /// Here OpenIfExists is 2, whereas in Windows Runtime it is 3.
        /// </summary>
        OpenIfExists,
    }

    public enum NameCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
    }

    public enum FileAccessMode
    {
        Read,
        ReadWrite,
    }

    public enum StorageDeleteOption
    {
        Default,
        PermanentDelete,
    }
}
