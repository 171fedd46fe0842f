// Stand-in for the phone's app launcher (Windows.System): no other app is here, so it prints what it was asked to open and answers that it opened it.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.System
{
    public static class Launcher
    {
        /// <summary>
        /// Prints "launch: URI" (the URI as the app wrote it); the operation gives true.
        /// </summary>
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            UI.Xaml.Host.HeadlessHost.Print("launch: " + uri.OriginalString);
            return Task.FromResult(true).AsAsyncOperation();
        }

        /// <summary>
        /// Prints "launch: PATH" (the file's path); the operation gives true.
        /// </summary>
        public static IAsyncOperation<bool> LaunchFileAsync(IStorageFile file)
        {
            UI.Xaml.Host.HeadlessHost.Print("launch: " + file.Path);
            return Task.FromResult(true).AsAsyncOperation();
        }
    }
}
