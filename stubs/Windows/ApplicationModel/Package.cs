// Stand-in for the app's installed package (Windows.ApplicationModel): the folder the program runs from.
using System;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        private Package()
        {
        }

        public static Package Current { get; } = new Package();

        public StorageFolder InstalledLocation { get; } = new StorageFolder(AppContext.BaseDirectory);
    }
}
