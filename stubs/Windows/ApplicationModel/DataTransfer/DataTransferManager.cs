// Stand-in for the phone's share sheet (Windows.ApplicationModel.DataTransfer): no app takes what is shared, so it prints it once the app has given it.
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.ApplicationModel.DataTransfer
{
    public sealed class DataTransferManager
    {
        private static readonly DataTransferManager s_current = new DataTransferManager();

        private DataTransferManager()
        {
        }

        public event TypedEventHandler<DataTransferManager, DataRequestedEventArgs> DataRequested;

        /// <summary>
        /// The one window's manager.
        /// </summary>
        public static DataTransferManager GetForCurrentView()
        {
            return s_current;
        }

        /// <summary>
        /// Opens the share sheet: on the UI thread, after this returns, DataRequested asks the app
        /// for its data, and once the request is complete (with the handler's return, or its
        /// deferral's completion) the sheet prints what is shared.
        /// </summary>
        public static void ShowShareUI()
        {
            UI.Xaml.Host.UiLoop.Current.Post(() =>
            {
                var request = new DataRequest();
                request.Defer();
                s_current.DataRequested?.Invoke(s_current, new DataRequestedEventArgs(request));
                request.Complete();
            });
        }
    }

    public sealed class DataRequestedEventArgs
    {
        internal DataRequestedEventArgs(DataRequest request)
        {
            Request = request;
        }

        public DataRequest Request { get; }
    }

    public sealed class DataRequest
    {
        private readonly object m_lock = new object();
        private int m_pending;

        internal DataRequest()
        {
        }

        public DataPackage Data { get; } = new DataPackage();

        /// <summary>
        /// Keeps the request open until the deferral is completed.
        /// </summary>
        public DataRequestDeferral GetDeferral()
        {
            Defer();
            return new DataRequestDeferral(this);
        }

        internal void Defer()
        {
            lock (m_lock)
            {
                m_pending++;
            }
        }

        /// <summary>
        /// Ends one hold on the request; when none is left, the sheet shares the data.
        /// </summary>
        internal void Complete()
        {
            lock (m_lock)
            {
                if (--m_pending != 0)
                {
                    return;
                }
            }
            UI.Xaml.Host.HeadlessHost.Print("share: " + Data.Describe());
        }
    }

    public sealed class DataRequestDeferral
    {
        private DataRequest m_request;

        internal DataRequestDeferral(DataRequest request)
        {
            m_request = request;
        }

        /// <summary>
        /// Completes the deferral; a second call does nothing.
        /// </summary>
        public void Complete()
        {
            var request = m_request;
            m_request = null;
            request?.Complete();
        }
    }

    public sealed class DataPackage
    {
        private List<IStorageItem> m_storageItems;
        private RandomAccessStreamReference m_bitmap;

        internal DataPackage()
        {
        }

        public DataPackagePropertySet Properties { get; } = new DataPackagePropertySet();

        public void SetStorageItems(IEnumerable<IStorageItem> value)
        {
            m_storageItems = value.ToList();
        }

        public void SetBitmap(RandomAccessStreamReference value)
        {
            m_bitmap = value;
        }

        /// <summary>
        /// The title, the files and the bitmap, as one line.
        /// </summary>
        internal string Describe()
        {
            var parts = new List<string> { "title \"" + Properties.Title + "\"" };
            if (m_storageItems != null)
            {
                parts.Add("files " + string.Join(" ", m_storageItems.Select(item => item is IStorageFile ? ((IStorageFile)item).Path : item.ToString())));
            }
            if (m_bitmap != null)
            {
                parts.Add("bitmap " + m_bitmap.File.Path);
            }
            return string.Join(", ", parts);
        }
    }

    public sealed class DataPackagePropertySet
    {
        internal DataPackagePropertySet()
        {
        }

        public string Title { get; set; }

        public RandomAccessStreamReference Thumbnail { get; set; }
    }
}
