/*
 * Drives a camera roll screen: it loads the media list, tracks which item is active, builds
 * display data for that item, and hands items to other apps to relive, edit, play or share, or
 * deletes them along with their companion files. A single state value guarded by m_mutex acts as a
 * state machine. Each Start method checks the state under the lock, switches to a busy state, and
 * schedules the work on a thread-pool task or on the UI dispatcher. That work sets the state back
 * to Idle only if it is still the busy state it set. Loading must reach Idle before retrieving,
 * reliving, editing, sharing or deleting are accepted. Results come back through the Loaded,
 * ItemRetrieved, RetrieveFailed and AllItemsRemoved events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI.Core;
using Lumia.CaptureFramework.Native.Imaging.Processor;
using Lumia.CameraApp.Models;
using Lumia.CameraApp.Native;
using Lumia.CameraApp.Utils;
using Lumia.MediaPortal.Base;
using Lumia.MediaPortal.ZMediaLib;
using AlbumUserControlInterface;
using Lumia.CameraApp.L10n;

namespace Lumia.CameraApp.ViewModels
{
	public class CameraRollViewModel
	{
		#region Events

        /// <summary>
        /// The public events only add and remove handlers on the private backing events; the class
        /// raises them by invoking those fields after a null check.
        /// </summary>
        public event EventHandler Loaded
        {
            add { m_loaded = (EventHandler)Delegate.Combine(m_loaded, value); }
            remove { m_loaded = (EventHandler)Delegate.Remove(m_loaded, value); }
        }

        public event EventHandler<CameraRollItemData> ItemRetrieved
        {
            add { m_itemRetrieved = (EventHandler<CameraRollItemData>)Delegate.Combine(m_itemRetrieved, value); }
            remove { m_itemRetrieved = (EventHandler<CameraRollItemData>)Delegate.Remove(m_itemRetrieved, value); }
        }

        public event EventHandler RetrieveFailed
        {
            add { m_retrieveFailed = (EventHandler)Delegate.Combine(m_retrieveFailed, value); }
            remove { m_retrieveFailed = (EventHandler)Delegate.Remove(m_retrieveFailed, value); }
        }

		public event EventHandler AllItemsRemoved
		{
			add { m_allItemsRemoved = (EventHandler)Delegate.Combine(m_allItemsRemoved, value); }
			remove { m_allItemsRemoved = (EventHandler)Delegate.Remove(m_allItemsRemoved, value); }
		}

		#endregion

		#region Readonly constants

		// Assets

        private readonly Uri RICHCAPTURE_IMAGE_URI      = new Uri("ms-appx:///Assets/CameraRoll/gallery_edit_rich_capture.png");
		/// <summary>
		/// Used as the badge icon for plain video items in UpdateItemAppData.
		/// </summary>
		private readonly Uri MOMENT_IMAGE_URI           = new Uri("ms-appx:///Assets/CameraRoll/gallery_select_moment.png");
		private readonly Uri THIRD_PARTY_IMAGE_URI      = new Uri("ms-appx:///Assets/CameraRoll/gallery_open_in_3rdparty.png");
		//Images appearing in flyouts are not resized, just clipped to 100x100 px (congrats to QC for spotting this) - which is why new image is created
		private readonly Uri CINEMAGRAPH_IMAGE_URI      = new Uri("ms-appx:///Assets/CameraRoll/gallery_open_in_cinemagraph.png");

		#endregion

		#region Constructors

		/// <summary>
		/// The content list is built on the same media portal that LoadAsync fills and
		/// HideOffSessionPortalItems trims. An index of -1 means no active item until
		/// CompleteLoadingAsync picks one.
		/// </summary>
		public CameraRollViewModel()
		{
            m_imageProcessor = new ImageProcessor();
            m_imageProcessor.ProcessingImagesListChangedEvent += ImageProcessor_ProcessingImagesListChangedEvent;
            MediaPortal = new Lumia.MediaPortal.ZMediaLib.MediaPortal();
            ContentList = new CameraRollItemList(MediaPortal, DeviceInfo.IsLowEndDevice, true);
			AppInfoReader = new AppInfoReader();
			AppLauncher = new AppLauncher();
			Settings = AppSettings.Instance;				
			m_mutex = new object();
			m_itemIndex = -1;
		}

		#endregion

		#region Properties

        /// <summary>
        /// Monitor is reentrant, so methods that already hold m_mutex, such as Unload, can read
        /// this property without deadlocking. The lockTaken flag makes sure Exit runs only if Enter
        /// actually acquired the lock.
        /// </summary>
        public int ActiveItemIndex
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_mutex, ref lockTaken);
                    return m_itemIndex;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(m_mutex);
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_mutex, ref lockTaken);
                    m_itemIndex = value;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(m_mutex);
                }
            }
        }

        /// <summary>
        /// Set by OnItemRetrieved once a retrieval succeeds, and cleared by StartRetrieving.
        /// StartReliving and StartEditing require it to be non-null.
        /// </summary>
        public CameraRollItemData ActiveItemData
        {
			get
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_mutex, ref lockTaken);
					return m_itemData;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_mutex);
				}
			}
            protected set
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_mutex, ref lockTaken);
					m_itemData = value;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_mutex);
				}
			}
        }

        public ICameraRollItemList ContentList { get; protected set; }

		/// <summary>
		/// Takes no lock itself. Every method in this class that changes the state does so while
		/// holding m_mutex.
		/// </summary>
		protected CameraRollViewModelState State 
		{
			get
			{
				return m_state;
			}
			set
			{
				if (m_state != value)
				{
					m_state = value;
				}
			}
		}

        protected IImageProcessor ImageProcessor 
        {
            get
            {
                return m_imageProcessor;
            }
        }

		protected IMediaPortal MediaPortal { get; set; }

		protected IAppInfoReader AppInfoReader { get; set; }

		protected IAppLauncher AppLauncher { get; set; }

		protected ICameraRollItem ActiveItem { get; set; }

		protected IAppSettings Settings { get; set; }

		#endregion

		#region Public methods

        /// <summary>
        /// Returns false without fetching when the index is out of range. For example, with 5
        /// items, index 5 fails the bounds check. Otherwise it compares the stored path to filePath
        /// with exact string equality.
        /// </summary>
        public async Task<bool> IsCameraRollItemIndexValid(int index, string filePath)
        {
            bool exists = false;
            int count = await ContentList.CountAsync();
            if (index >= 0 && index < count)
            {
                IMediaContentItem item = await ContentList.GetAtAsync(index);
                ICameraRollItem cameraRollItem = (ICameraRollItem)item;
                if (cameraRollItem != null)
                {
                    exists = cameraRollItem.FilePath.Equals(filePath);
                }
            }
            return exists;
        }

		// This can be call from bg threads and will block till all threads have finished
		public void StartLoading(bool resume = false)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				// A second call while Loading or Idle is ignored, so loading starts only once
				// until Unload sets the state back to Unloaded.
				if (State == CameraRollViewModelState.Unloaded)
				{
					State = CameraRollViewModelState.Loading;
					m_isLoadingComplete = false;
					// Read later by CompleteLoadingAsync to decide whether to restore the saved
					// index or jump to the newest item.
					m_resuming = resume;

					// LoadAsync runs on the thread pool after the lock is released, so this call
					// returns without waiting for loading to finish.
					Task.Run(async() => {
						await LoadAsync();
					});
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

		// This can be call from bg threads and will block till all threads have finished
		public void Unload()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				// Stores the index so that a later StartLoading(true) can restore it in
				// CompleteLoadingAsync. Because the state becomes Unloaded, any background work
				// still running finds a state it did not set and leaves it unchanged.
				if (State != CameraRollViewModelState.Unloaded)
				{
					Settings.CameraRollLastIndex = ActiveItemIndex;
					ImageProcessor.Unload();
					State = CameraRollViewModelState.Unloaded;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

        // This can be call from bg threads and will block till all threads have finished
        public void StartRetrieving()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_mutex, ref lockTaken);
                if (State == CameraRollViewModelState.Idle)
                {
                    State = CameraRollViewModelState.Retrieving;
                    ActiveItem = null;
                    ActiveItemData = null;
                    // The index is copied under the lock, so the task fetches the item that was
                    // active when retrieval began. OnItemRetrieved drops the result if m_itemIndex
                    // has changed by the time it arrives.
                    var index = m_itemIndex;
                    Task.Run(async () =>
                    {
                        await RetrieveAsync(index);
                    });
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_mutex);
            }
        }

        public void StopRetrieving()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_mutex, ref lockTaken);
                // Returning to Idle makes OnItemRetrieved discard a late result, because it
                // requires the Retrieving state.
                if (State == CameraRollViewModelState.Retrieving)
                {
                    State = CameraRollViewModelState.Idle;
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_mutex);
            }
        }

		// This can be call from bg threads and will block till all threads have finished
		public void StartReliving()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				if (State == CameraRollViewModelState.Idle)
				{
					// Item and data are read together under the lock, so the dispatched
					// ReliveAsync gets a matching pair even if a new retrieval clears them
					// afterwards.
					var item = ActiveItem;
					var data = ActiveItemData;
					if (item != null && data != null)
					{
						State = CameraRollViewModelState.Reliving;
						// The dispatcher call is not awaited, so the lock is released at once and
						// the launch happens later on the UI thread.
						CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
							async() => { await ReliveAsync(item, data); 
						});
					}
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

		// This can be call from bg threads and will block till all threads have finished
		public void StartEditing()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				if (State == CameraRollViewModelState.Idle)
				{
					// Same snapshot as in StartReliving; EditAsync chooses the editor picker from
					// the snapshotted data type.
					var item = ActiveItem;
					var data = ActiveItemData;
					if (item != null && data != null)
					{
						State = CameraRollViewModelState.Editing;
						CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
							async() => { await EditAsync(item, data); 
						});
					}
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

		// This can be call from bg threads and will block till all threads have finished
		public void StartSharing()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				// With no item retrieved there is nothing to share.
				if (State == CameraRollViewModelState.Idle && ActiveItem != null)
				{
					State = CameraRollViewModelState.Sharing;
					// The path is captured here because the share data is requested later, after
					// the state has returned to Idle.
					m_sharedFilePath = ActiveItem.FilePath;
					// Share must run on the UI thread because
					// DataTransferManager.GetForCurrentView works with the current view.
					CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => 
                    {
						Share();
					});
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

		// This can be call from bg threads and will block till all threads have finished
		public void StartDeleting(string filePath)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				if (State == CameraRollViewModelState.Idle)
				{
					State = CameraRollViewModelState.Deleting;
					// Deletes the path given by the caller, not necessarily the active item.
					Task.Run(async() => {
						await DeleteAsync(filePath);
					});
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

		public async void PlayContentInAssociatedAppAsync()
		{
			// Uses the current ActiveItemIndex without checking the state, and the MIME type
			// decides which launch path is taken.
			var item = await ContentList.GetAtAsync(ActiveItemIndex);
			ICameraRollItem cameraRollItem = (ICameraRollItem)item;

            // Videos open in the default app registered for the file. Any other item is passed to
            // the cinemagraph launcher.
            if (cameraRollItem.MimeType.StartsWith("video"))
            {
                StorageFile file = await StorageFile.GetFileFromPathAsync(cameraRollItem.FilePath);

                StorageFile videoFile = (StorageFile)file;
                await Launcher.LaunchFileAsync(videoFile);
            }
            else
            {
                await AppLauncher.LaunchCinemagraphAsync(cameraRollItem.FilePath);
            }
		}

		#endregion
				
		#region Protected methods

        // Must lock before calling this function
		private async Task LoadAsync()
		{
			// Must complete before HideOffSessionPortalItems, which works on the media file list
			// this call fills.
			await MediaPortal.GetCameraRollFilesAsync();         

			if(Settings.IsAppRunningAboveLock)
			{
                // Hide off session items until the app resumes running below the lock screen.
                // Note that portal does this automatically for newly created files while the app
                // runs above the lock screen. But items created prior to launching can't be distiguished
                // from items created otherwise so we need to do that manually
                HideOffSessionPortalItems();
            }

			// If the image processor fails to load, loading completes here. Otherwise
			// CompleteLoadingAsync is reached only through
			// ImageProcessor_ProcessingImagesListChangedEvent.
			if (!LoadBarc())
			{
                await CompleteLoadingAsync();
			}
			// App info is read in the background. UpdateItemAppData sets the other-app badge only
			// when GetAppInfo returns a non-null result.
			AppInfoReader.StartLoading(); // No need to wait
		}

		/// <summary>
		/// Returns true only when Load does not throw. On failure the rest of the class carries on
		/// without processor support.
		/// </summary>
		private bool LoadBarc()
		{
			bool result = false;
			try
			{
				m_imageProcessor.Load();
				result = true;
			}
			catch (Exception)
			{
				// Eat the exception and don't use m_ImageProcessor functionality
			}
			return result;
		}


		// Must lock before calling this function
		private async Task CompleteLoadingAsync()
		{
			// The flag is reset only in StartLoading, so this body runs once per load. Later
			// list-change events in the same load return here at once.
			if (!m_isLoadingComplete)
			{
				m_isLoadingComplete = true;

				// Update active item

                int count = await ContentList.CountAsync();

                if (count>0)
				{
					// Example with 10 items: resuming with a saved index of 3 selects 3, while a
					// saved 12 or -1, or not resuming, selects 9, the last item.
					if (m_resuming && Settings.CameraRollLastIndex >= 0 && Settings.CameraRollLastIndex < count)
					{
						ActiveItemIndex = Settings.CameraRollLastIndex;
					}
					else
					{
                        ActiveItemIndex = count - 1;
					}
				}
				else
				{
					ActiveItemIndex = -1;
				}
				// Cleared so that a saved index is used by at most one resume.
				Settings.CameraRollLastIndex = -1;

				// Loading done

                lock (m_mutex)
                {
					// If Unload ran while loading, the state stays Unloaded. Loaded is still
					// raised, and its handlers run while m_mutex is held.
					if (State == CameraRollViewModelState.Loading)
					{
						State = CameraRollViewModelState.Idle;
					}

					if (m_loaded != null)
						m_loaded(this, null);
				}
			}
		}

        /// <summary>
        /// Relies on the list being in ascending creation order. It scans backwards from the newest
        /// file and stops at the first file created at or before AppLaunchTime.
        /// </summary>
        private void HideOffSessionPortalItems()
        {
            List<IMediaFile> currentSessionFiles = new List<IMediaFile>();
            // Example with launch time 10:00 and files A 9:00, B 10:05, C 10:06: the scan collects
            // C, then B, then stops at A.
            for (int i = MediaPortal.MediaFileList.Count - 1; i >= 0; i--)
            {
                IMediaFile mediaFile = MediaPortal.MediaFileList[i];
                if (mediaFile.DateCreated.UtcDateTime.CompareTo(Settings.AppLaunchTime) <= 0)
                    break;
                currentSessionFiles.Add(MediaPortal.MediaFileList[i]);
            }
            // The list is cleared and refilled in reverse collection order, so the kept files, B
            // then C in the example, keep their original order.
            MediaPortal.MediaFileList.Clear();
            for (int i = currentSessionFiles.Count - 1; i >= 0; i--)
            {
                MediaPortal.MediaFileList.Add(currentSessionFiles[i]);
            }
        }

        // Converts provided date value to date value in UTC.
        // Note, this is under providing information to accuracy of milliseconds.
        private DateTime DateToUtc(DateTimeOffset date)
        {
            // Use Datetime rather than DateTimeOffset, since ticks of Datetime is
            // accepted by AppCallRouter.
            DateTime time = new DateTime(date.UtcDateTime.Year, 
                                         date.UtcDateTime.Month, 
                                         date.UtcDateTime.Day, 
                                         date.UtcDateTime.Hour, 
                                         date.UtcDateTime.Minute, 
                                         date.UtcDateTime.Second);
            return time;
        }


		// Needs to lock before using this. This function is called in bg thread and throws out of bounds exception. 
		private async Task RetrieveAsync(int index)
		{
			ICameraRollItem item = null;
			try
			{                
				// Any failure to get the item leaves it null, which sends control to
				// OnItemRetrievalFailed instead of throwing.
				item = (ICameraRollItem)await ContentList.GetAtAsync(index);
			}
			catch (Exception e)
			{
				// An exception could occur in case a sync deletes items while we're trying to retrieve an item. In that case
				// we need to eat up this exception and check the itemcount later so that current index is compared to it.This
                // scenario might happen with Skydrive and Xbox LIVE Upload app.
			}
            // Note, this must be run in the UI thread, which we are.
			if (item != null)
            {
                EventHandler handler = null;
                // Every later Updated event from the item calls OnItemRetrieved again. That call
                // rebuilds the data only while a retrieval for the same index is in progress.
                handler = (System.Object sender, EventArgs args) =>
                {
                    OnItemRetrieved(item, index);
                };
                item.Updated += handler;
                OnItemRetrieved(item, index);
			}
			else
            {
				OnItemRetrievalFailed();
			}
		}

		private void OnItemRetrieved(ICameraRollItem item, int index)
		{
			CameraRollItemData data = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				// Both checks matter: StopRetrieving or Unload change the state, and a newer
				// StartRetrieving changes m_itemIndex. In either case this result is dropped and
				// no event fires.
				if (State == CameraRollViewModelState.Retrieving && index == m_itemIndex)
				{
					data = new CameraRollItemData();
					data.IsProcessing = item.IsProcessing;
					// Type data must be set first because UpdateItemAppData branches on data.Type.
					UpdateItemTypeData(data, item, index);
					UpdateItemAppData(data, item, index);

					ActiveItemData = data;
					ActiveItem = item;
					State = CameraRollViewModelState.Idle;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}

			// The above is under lock but the events are fired outside of the lock otherwise deadlocks 
			// happen when a handler calls StartRetrieving().
			if (data != null)
			{
				if (m_itemRetrieved != null)
					m_itemRetrieved(this, data);
			}
		}

        /// <summary>
        /// Fires RetrieveFailed even if the state had already left Retrieving, unlike the success
        /// path, which stays silent in that case.
        /// </summary>
        private void OnItemRetrievalFailed()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				if (State == CameraRollViewModelState.Retrieving)
				{
					State = CameraRollViewModelState.Idle;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}

			// The above is under lock but the events are fired outside of the lock otherwise deadlocks 
			// happen when a handler calls StartRetrieving().

			if (m_retrieveFailed != null)
				m_retrieveFailed(this, null);
		}


        private void UpdateItemTypeData(CameraRollItemData data, ICameraRollItem item, int index)
		{
			if (item != null && item.MimeType != null)
			{
                // Example: a video whose path contains "Cinemagraph" becomes Cinemagraph, and a
                // non-video path ending in "_Rich.jpg" becomes Rich. When MimeType is null, Type
                // is left unchanged.
                if (item.MimeType.StartsWith("video"))
                {
                    if (item.FilePath.Contains("Cinemagraph"))
                    {
                        data.Type = CameraRollItemType.Cinemagraph;
                    }
                    else
                    {
                        data.Type = CameraRollItemType.Video;
                    }
                }
                else if (item.FilePath.EndsWith("_Rich.jpg"))
                {
                    data.Type = CameraRollItemType.Rich;
                }
                else
                {
                    data.Type = CameraRollItemType.Image;
                }
			}
		}

		private void UpdateItemAppData(CameraRollItemData data, ICameraRollItem item, int index)
		{
            if (data != null && item != null)
            {
                // Each call starts with no badge, so a branch that sets nothing leaves all three
                // values null.
                data.AppAction = null;
                data.AppTitle = null;
                data.AppIcon = null;
                // Items that are still processing never get an action badge.
                if (!item.IsProcessing)
				{					
			        if (data.Type == CameraRollItemType.Video)
			        {
                        data.AppIcon = MOMENT_IMAGE_URI;
                        data.AppAction = Localizer.GetString("NLNokiaCameraRollLockBadgeSelectText");
                        data.AppTitle = Localizer.GetString("NLNokiaCameraRollLockBadge4KMomentsText");
			        }
                    else if (data.Type == CameraRollItemType.Rich)
                    {
                        data.AppIcon = RICHCAPTURE_IMAGE_URI;
                        data.AppAction = Localizer.GetString("NLNokiaCameraRollLockBadgeEditText");
                        data.AppTitle = Localizer.GetString("NLNokiaCameraRollLockBadgeRichCaptureText");
                    }
                    else if (item.ProductId != AppGuids.LUMIA_CAMERA_GUID &&
                             item.ProductId != AppGuids.NOKIA_CAMERA_GUID &&
                             item.ProductId != AppGuids.NOKIA_CAMERA_BETA_GUID)
                    {
                        AppInfo appInfo = AppInfoReader.GetAppInfo(item.ProductId);
                        if (appInfo != null)
                        {
                            data.AppIcon = appInfo.Icon;
                            data.AppTitle = appInfo.Title;
                            data.AppAction = Localizer.GetString("NLNokiaCameraRollOpenInRecaptureText");
                        }
                    }
				}
            }
		}

		private async Task ReliveAsync(ICameraRollItem item, CameraRollItemData data)
		{
			// Video opens the moment editor, Cinemagraph the cinemagraph app, and Rich the rich
			// editor. Image is the only case that passes the item's UniqueId instead of its file
			// path.
			switch (data.Type)
			{
				case CameraRollItemType.Video:
					await AppLauncher.LaunchMomentEditorAsync(item.FilePath);
                    break;
				case CameraRollItemType.Cinemagraph:
					await AppLauncher.LaunchCinemagraphAsync(item.FilePath);
                    break;
				case CameraRollItemType.Rich:
					await AppLauncher.LaunchRichEditorAsync(item.FilePath);
                    break;
                case CameraRollItemType.Image:
					await AppLauncher.Launch3rdPartyCameraAppAsync(item.UniqueId);
                    break;
				default:
                    break;
			}
			// Returns to Idle only if the state is still Reliving, so an Unload during the launch
			// keeps the state Unloaded.
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				if (State == CameraRollViewModelState.Reliving)
				{
					State = CameraRollViewModelState.Idle;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

		private async Task EditAsync(ICameraRollItem item, CameraRollItemData data)
		{
			// Videos and cinemagraphs share the video editor picker, and images and rich captures
			// share the photo editor picker.
			switch (data.Type)
			{
				case CameraRollItemType.Video:
				case CameraRollItemType.Cinemagraph:
					await AppLauncher.LaunchVideoEditorsPickerAsync(item.FilePath);
                    break;
				case CameraRollItemType.Image:
				case CameraRollItemType.Rich:
					await AppLauncher.LaunchPhotoEditorsPickerAsync(item.FilePath);
                    break;
				default:
                    break;
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				if (State == CameraRollViewModelState.Editing)
				{
					State = CameraRollViewModelState.Idle;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
		}

        private void Share()
        {
            // The handler is attached before the share UI opens so that it is in place when the UI
            // asks for data.
            m_dataTransferManager = DataTransferManager.GetForCurrentView();
            m_dataTransferManager.DataRequested += DataTransferManager_DataRequested;
            DataTransferManager.ShowShareUI();

			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_mutex, ref lockTaken);
				// The state returns to Idle right after the UI opens, before any data is
				// requested. This is why StartSharing stores the path in m_sharedFilePath.
				if (State == CameraRollViewModelState.Sharing)
				{
					State = CameraRollViewModelState.Idle;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_mutex);
			}
        }

		// Needs to lock before using this
		private async void DataTransferManager_DataRequested(DataTransferManager sender, DataRequestedEventArgs e)
		{
            // Detaching first means each StartSharing serves exactly one data request.
            m_dataTransferManager.DataRequested -= DataTransferManager_DataRequested;
            DataRequest request = e.Request;
			DataPackage dataPackage = request.Data;
			// The deferral keeps the request open across the async file lookup. Completing it in
			// finally ends the request even if the lookup throws.
			DataRequestDeferral deferral = request.GetDeferral();
			try
			{
				// The Title is mandatory
				dataPackage.Properties.Title = " ";

				StorageFile file = await StorageFile.GetFileFromPathAsync(m_sharedFilePath);
				List<IStorageItem> storageItems = new List<IStorageItem>();
				storageItems.Add(file);
				dataPackage.SetStorageItems(storageItems);
				// One stream reference over the shared file serves as both the thumbnail and the
				// bitmap payload.
				RandomAccessStreamReference randomAccessStreamReference = RandomAccessStreamReference.CreateFromFile(file);
				dataPackage.Properties.Thumbnail = randomAccessStreamReference;
				dataPackage.SetBitmap(randomAccessStreamReference);
			}
			finally
			{
				deferral.Complete();
			}
		}

		// Must lock before calling this function
		private async Task DeleteAsync(string filePath)
		{
            // When given a video thumbnail such as "V.mp4.thm" and "V.jpg" exists, the jpg is
            // deleted instead and the companion paths are derived from it.
            string associatedYuvFilePath = ReplaceFileExtension(filePath, ".mp4.thm", ".jpg");
            if (associatedYuvFilePath != null && FilesystemUtils.FileExists(associatedYuvFilePath))
            {
                filePath = associatedYuvFilePath;
            }

            // For "V.jpg" the companions are "V__highres.jpg", "V.nar", "V.mp4.thm", "V.mp4.tnl"
            // and "V__highres.DNG". For a path not ending in ".jpg", every companion is null, and
            // the null checks in IsFileLocked and DeleteAssociatedFileAsync skip them.
            string associatedJpegFilePath = ReplaceFileExtension(filePath, ".jpg", "__highres.jpg");
            string associatedNarFilePath = ReplaceFileExtension(filePath, ".jpg", ".nar");
            string associatedVideoFilePath = ReplaceFileExtension(filePath, ".jpg", ".mp4.thm");
            string associatedSnapshotFilePath = ReplaceFileExtension(filePath, ".jpg", ".mp4.tnl");
            string associatedDNGFilePath = ReplaceFileExtension(filePath, ".jpg", "__highres.DNG");

			// Removing item causes IFileOpenPickerContinuable returned originally by LaunchFileOpenPickerAsync to become unusable 
			// and crash when used.
			// Check whether files are currently being used and if so delay deletion
			bool fileLocked = false;
			// Allows at most 10 waits of 100 ms, about one second. After that, deletion proceeds
			// even if a file still appears locked.
			int delays = 10;
			do
            {
                fileLocked = IsFileLocked(filePath) || 
                             IsFileLocked(associatedJpegFilePath) || 
                             IsFileLocked(associatedNarFilePath) ||
                             IsFileLocked(associatedVideoFilePath) ||
                             IsFileLocked(associatedSnapshotFilePath) ||
                             IsFileLocked(associatedDNGFilePath);
				if (fileLocked)
				{
					await Task.Delay(100);
					--delays;
				}
			} while (fileLocked && delays > 0);

            // Delete the file without string manipulation so that these portal events
            // happen: IMediaContentItem.UpdateState(Deleted), CameraRollItemList.OnMediatemStoreContentChanged.
            // The handling is located in CameraRollItem.UpdateContentState() and CameraRollItemList.OnMediatemStoreContentChanged.
            // The state goes back to Idle even when the file cannot be found or deleted.
            try
            {
                // The media-file removal is tried first. The StorageFile delete runs only when it
                // reports that no deletion took place.
                bool deleteWasDone = FilesystemUtils.RemoveMediaFile(filePath);
                if(!deleteWasDone)
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(filePath);
                    if (file != null)
                        await file.DeleteAsync();
                }

                // Delete the possible assoziated files.
                DeleteAssociatedFileAsync(associatedJpegFilePath); 	
                // DeleteAssociatedFileAsync is async void, so these calls are not awaited and
                // DeleteAsync moves on while the companion deletions run.
                DeleteAssociatedFileAsync(associatedNarFilePath);  	
                DeleteAssociatedFileAsync(associatedVideoFilePath); 
                DeleteAssociatedFileAsync(associatedSnapshotFilePath);
                DeleteAssociatedFileAsync(associatedDNGFilePath);
            }
            finally
            {
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_mutex, ref lockTaken);
					// This runs in finally, so the state returns to Idle even when the lookup or
					// delete throws.
					if (State == CameraRollViewModelState.Deleting)
					{
						State = CameraRollViewModelState.Idle;
					}                
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_mutex);
				}
            }

			// Checked after leaving the lock, so AllItemsRemoved handlers run without m_mutex
			// held.
			var countCheck = await ContentList.CountAsync();
			if (countCheck==0 && m_allItemsRemoved != null)
			{
				m_allItemsRemoved(this,null);
			}
		}

        /// <summary>
        /// Missing files and null paths are skipped silently.
        /// </summary>
        async private void DeleteAssociatedFileAsync(string filePath)
        {
            if (filePath != null && FilesystemUtils.FileExists(filePath))
            {
                StorageFile file = await StorageFile.GetFileFromPathAsync(filePath);
                if (file != null)
                    await file.DeleteAsync();
            }
        }

        /// <summary>
        /// A file counts as locked when GetFileFromPathAsync fails while the file is known to
        /// exist. The call blocks the current thread until the lookup finishes. Null or missing
        /// paths count as not locked.
        /// </summary>
        private bool IsFileLocked(string fileName)
        {
            bool fileLocked = false;
            if (fileName != null && FilesystemUtils.FileExists(fileName))
            {
                Task<StorageFile> fileOp = StorageFile.GetFileFromPathAsync(fileName).AsTask();
                try
                {
                    fileOp.Wait();
                }
                catch
                {
                    fileLocked = true;
                }
            }
            return fileLocked;
        }

        // Replaces the file extension with the new one
        private string ReplaceFileExtension(String fileName, string oldEnding, string newEnding)
        {
            // Example: ("V.jpg", ".jpg", ".nar") returns "V.nar", while ("V.png", ".jpg", ".nar")
            // returns null. String.Replace changes every occurrence of oldEnding, not only the one
            // at the end.
            if (fileName.EndsWith(oldEnding))
            {
                fileName = fileName.Replace(oldEnding, newEnding);
            }
            else
            {
                // other types are not considered valid
                fileName = null;
            }
            return fileName;
        }

        async private void ImageProcessor_ProcessingImagesListChangedEvent(string fileNameList)
        {
            string[] strPaths = null;
            // The processor reports paths as one semicolon-separated string. Null or a string of
            // at most one character yields null paths. RemoveEmptyEntries drops empty parts, so
            // "a.jpg;b.jpg;" gives two paths.
            if (fileNameList != null && fileNameList.Length > 1)
            {
                strPaths = fileNameList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // Set the paths of the snaphots currently being processed to ContentList
            ContentList.SetBarcTempImagePaths(strPaths);

            // Force content list item update and mark active item changed to refresh UI. 
            await CompleteLoadingAsync();
        }

		private void DispatchToUiThreadAsync(DispatchedHandler action)
		{
			CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, action);
		}


        [Conditional("DEBUG")]
        private void TraceTempImagePaths(String[] paths)
        {
        }

		#endregion

		#region Private members

		/// <summary>
		/// Guards the state, the active index and the active data. All Start methods and the result
		/// handlers take it.
		/// </summary>
		private object m_mutex;

		// Data
        private int m_itemIndex;
        private CameraRollItemData m_itemData;

		// State
		private CameraRollViewModelState m_state;
		/// <summary>
		/// Set by CompleteLoadingAsync and reset by StartLoading, it limits load completion to once
		/// per load.
		/// </summary>
		private bool m_isLoadingComplete;
        private IImageProcessor m_imageProcessor;

		// Resume
		private bool m_resuming;

		// Events
		private event EventHandler m_loaded;
		/// <summary>
		/// Raised only outside m_mutex, after OnItemRetrieved has released the lock.
		/// </summary>
		private event EventHandler<CameraRollItemData> m_itemRetrieved;
		private event EventHandler m_retrieveFailed;
		private event EventHandler m_allItemsRemoved;

		// Sharing
		private DataTransferManager m_dataTransferManager;
		/// <summary>
		/// Holds the path captured in StartSharing until DataTransferManager_DataRequested reads
		/// it.
		/// </summary>
		private string m_sharedFilePath;

		#endregion
	}
}
