using System;
using System.Linq;
using System.Threading.Tasks;
using Lumia.CameraApp.Utils;
using Lumia.MediaPortal.Base;
using Lumia.MediaPortal.Base.Media;
using Lumia.MediaPortal.ZMediaLib;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Sets the capture app id of camera files so that they
    /// are identified as taken with this camera app.
    /// </summary>
    public class FileToucher : IFileToucher
    {
        private const string IMAGE_FILE_ENDING = ".jpg";
        private const string VIDEO_FILE_ENDING = ".mp4";

        /// <summary>
        /// Touches all potential _Rich, _Smart, _Pro and _Raw files
        /// </summary>
        /// <returns></returns>
        public async Task TouchAllPotentialLumiaCameraFilesAsync()
        {
            IMediaPortal mediaPortal = new Lumia.MediaPortal.ZMediaLib.MediaPortal();
            // Loads the camera roll into MediaFileList before it is scanned.
            await mediaPortal.GetCameraRollFilesAsync();

            for (int i = mediaPortal.MediaFileList.Count - 1; i >= 0; i--)
            {
                if( IsPotentialLumiaCameraFile( mediaPortal.MediaFileList[ i ].FilePath ) )
                {
                    // Setting the id on every matching file, including ones already tagged, is
                    // harmless because the value written is always the same.
                    mediaPortal.MediaFileList[ i ].CaptureAppId = AppGuids.LUMIA_CAMERA_GUID;
                }
            }
        }

        /// <summary>
        /// Touches a single camera file.
        /// </summary>
        /// <param name="filePath">The file to be touched</param>
        /// <returns></returns>
        public async Task<bool> TouchLumiaCameraFileAsync(string filePath)
        {
            IMediaPortal mediaPortal = new Lumia.MediaPortal.ZMediaLib.MediaPortal();
            IMediaFile mediaFile = mediaPortal.GetMediaFileByFilePath(filePath);
            int retryCount = 100;
            int currentWaitCount = 0;

            // Polls every 250 ms up to 100 times, so about 25 seconds at most before giving up and
            // returning false.
            while (mediaFile == null && currentWaitCount < retryCount)
            {
                await Task.Delay(250);
                mediaFile = mediaPortal.GetMediaFileByFilePath(filePath);
                currentWaitCount++;
            }

            if (mediaFile != null)
            {
                mediaFile.CaptureAppId = AppGuids.LUMIA_CAMERA_GUID;
                return true;
            }

            return false;
        }

        private bool IsPotentialLumiaCameraFile( string filePath )
        {
            // Matching is case-sensitive and uses substrings, so the markers can appear anywhere
            // in the path.
            bool isPotentialFile = 
                ( filePath.EndsWith( IMAGE_FILE_ENDING ) || filePath.EndsWith( VIDEO_FILE_ENDING ) ) && 
                ( filePath.Contains( "_Pro" ) || filePath.Contains( "_Raw" ) || filePath.Contains( "_Smart" ) || filePath.Contains( "_Rich" ) );

            return isPotentialFile;
        }
    }
}
