using System;
using System.Collections.Generic;
using Lumia.CameraApp.Controls;
using Lumia.CaptureFramework.Lenses.Photo;
using System.IO;

namespace Lumia.CameraApp.Models
{
    public interface IAppSettings
    {
        // Front camera availability
        bool IsFrontCameraSupported { get; set; }
        // Front camera activation state
        bool IsFrontCameraActivated { get; set; }
        // Flash availability
        bool IsFlashSupported { get; set; }
        // Focus settings availability
        bool IsFocusSupported { get; set; }
        // Dual capture availability
        bool IsDualCaptureSupported { get; set; }
        // RAW DNG capture availability
        bool IsDNGCaptureSupported { get; set; }
        // Rich capture availability
        bool IsRichCaptureModeSupported { get; set; }
        // 16:9 photo capture availability
        bool Is16By9PhotoCaptureSupported { get; set; }
        // is 16:9 photo capture enabled
        bool Is16By9PhotoCaptureEnabled { get; set; }
        // Video capture support availability
        bool IsVideoCaptureSupported { get; set; }
        // Video capture settings dialog availability
        bool IsVideoSettingsSelectionAllowed { get; set; }
        // Current camera's video settings
        int FrontCameraVideoCaptureSetting { get; set; }
        /// <summary>
        /// The current setting holds whichever of the front or main camera values is active.
        /// </summary>
        int MainCameraVideoCaptureSetting { get; set; }
        int CurrentCameraVideoCaptureSetting { get; set; }
        int DefaultCameraVideoCaptureSetting { get; set; }
        /// <summary>
        /// Video settings offered to the user; entries may be added, removed or hidden.
        /// </summary>
        List<VideoControlSetting> CameraVideoSettingsList { get; set; }      // add/remove or show/hide camera video setting
        // Voodoo support is enabled/disabled through settings
        bool IsVoodooEnabled { get; set; }
        // Backup photo capture availability
        bool IsBackupPhotoCapture { get; set; }  
        // Photo flash status
        int PhotoFlash { get; set; }                 
        // Focus assist light setting
        int FocusAssistLight { get; set; }           
        // Framing Grid state
        int FramingGrid { get; set; }                
        // Indicates the lens that is active
        int ActiveLens { get; set; }
        // Surrounding Video mode status
        int SurroundVideoMode { get; set; }
        // Store the tiemestamp of the latest file in camera roll
        DateTimeOffset? LastFileTimeStampInCameraRoll { get; set; }
        // Controls the mode of the ENSO UI
        ControlMode EnsoControlMode { get; set; }
        // White Balance setting
        AutoValue WhiteBalance { get; set; }
        // Focus Tuner setting
        AutoValue ManualFocus { get; set; }
        // ISO setting
        AutoValue PhotoIso { get; set; }
        // Exposure Time setting
        AutoValue PhotoExposureTime { get; set; }
        // Exposure Compensation setting
        double PhotoExposureCompensation { get; set; }
        // To track if torch is enabled while recording video and handle camera resume while navigating in camera page.
        bool VideoTorchActivity { get; set; }
         // Was the last photo captured in Rich Capture Mode
         bool IsRichCaptureModeActivated { get; set; }
        // Surround video capture support availability
        bool IsSurroundVideoSupported { get; set; }       
        // contains all three photo resolutions specific to the device
        PhotoCaptureResolutions PhotoCaptureResolutions { get; set; }
        // contains default moment capture mode
        MomentCapture MomentCaptureMode { get; set; } 
        // Is this a first launch after installation
        bool IsFirstTimeLaunch { get; set; }
        // this is to compare the last stored file creation time with runtime global camera roll item file creation time
        DateTime AppLaunchTime { get; set; }
        // Last index of the camera roll screen, where the app was navigated away. Value should be reset to 0 during app launch.
        int CameraRollLastIndex { get; set; }
        // this is to make sure camera roll will not scan the default media file list,
        // to avoid late update of the background scanning result.
        bool IsAppRunningAboveLock { get; set; }
        // Path of the camera roll folder
        string CameraRollPath { get; set; }
        // Refers the lock screen status of the app
        bool IsLockedScreenSession { get; set; }
        // refers if user has captured at least once in this camera resume
        bool HasCaptured { get; set; }        
        // refers if user has set it as default camera app
        bool IsDefaultCameraSet { get; set; }
        // Capture Mode on shutter half press and click in Photo Lens
        PhotoCaptureMode PhotoCaptureMode { get; set; }
        // Default Capture Mode in Photo Lens
        PhotoCaptureMode DefaultPhotoCaptureMode { get; set; }
    }
}
