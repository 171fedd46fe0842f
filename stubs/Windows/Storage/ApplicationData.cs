// Stand-in for the app's data (Windows.Storage.ApplicationData): its local folder is PHONE_STORAGE/LocalState.
namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private ApplicationData()
        {
        }

        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder
        {
            get { return KnownFolders.PhoneFolder("LocalState"); }
        }
    }
}
