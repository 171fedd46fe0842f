namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Blur mode
    /// </summary>
    public enum BlurMode
    {
        /// <summary>
        /// Off
        /// </summary>
        Off = 0,

        /// <summary>
        /// Default
        /// </summary>
        Default,

        /// <summary>
        /// Manual
        /// </summary>
        Manual
    }

    /// <summary>
    /// Blur Toggle
    /// </summary>
    public enum BlurToggle
    {
        /// <summary>
        /// Off
        /// </summary>
        Off = 0,

        /// <summary>
        /// Default
        /// </summary>
        Default,

        /// <summary>
        /// Manual
        /// </summary>
        Manual
    }

    /// <summary>
    /// Color Pop coloring mode
    /// </summary>
    public enum ColorPopColoringMode
    {
        /// <summary>
        /// None coloring mode
        /// </summary>
        None = 0,

        /// <summary>
        /// Gray color
        /// </summary>
        Gray,

        /// <summary>
        /// Package color
        /// </summary>
        Color
    }

    /// <summary>
    /// Deactivatemode
    /// </summary>
    public enum ColorPopDeactivateMode
    {
        /// <summary>
        /// Close module
        /// </summary>
        CloseModule = 0,

        /// <summary>
        /// Close page
        /// </summary>
        ClosePage = 1
    }

    /// <summary>
    /// Color pop editing state
    /// </summary>
    public enum ColorPopEditingState
    {
        /// <summary>
        /// Idle, wait for commands.
        /// </summary>
        Idle = 0,

        /// <summary>
        /// Method that is in progress when user is using Flooding mode
        /// </summary>
        Flooding,

        /// <summary>
        /// Method that is in progress when user is using Manual editing mode
        /// </summary>
        ManualEdit
    }

    /// <summary>
    /// Enum values of ColorPop instructional text 
    /// </summary>
    public enum ColorPopHintText
    {
        /// <summary>
        /// First tip for the user
        /// </summary>
        First = 0,

        /// <summary>
        /// Panning instructuin text
        /// </summary>
        Panning,

        /// <summary>
        /// Add area to select
        /// </summary>
        AddFlooding,

        /// <summary>
        /// Remove selected area
        /// </summary>
        RemoveFlooding,

        /// <summary>
        /// Editing is available
        /// </summary>
        EditMask,

        /// <summary>
        /// No dominant colors available
        /// </summary>
        NoColors
    }

    /// <summary>
    /// Color pop button mode
    /// </summary>
    public enum ColorpopButtonMode
    {
        /// <summary>
        /// Dominant colors mode
        /// </summary>
        DominantColorsMode = 0,

        /// <summary>
        /// Drawing mode
        /// </summary>
        DrawingMode = 1,

        /// <summary>
        /// Flooding mode
        /// </summary>
        FloodingMode = 2,
    }

    /// <summary>
    /// Color pop closing mode
    /// </summary>
    public enum ColorpopClosingMode
    {
        /// <summary>
        /// Module closing mode
        /// </summary>
        ModuleClosing,

        /// <summary>
        /// Confirm changes and close
        /// </summary>
        ConfirmAndClose,

        /// <summary>
        /// Close without any changes.
        /// </summary>
        Close
    }

    /// <summary>
    /// Image source type
    /// </summary>
    public enum ImageSourceType
    {
        /// <summary>
        /// Path of the file
        /// </summary>
        Path = 0,

        /// <summary>
        /// Stream
        /// </summary>
        Stream
    }

    /// <summary>
    /// Types of image data
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// Image is jpeg file
        /// </summary>
        Jpeg = 0,

        /// <summary>
        /// Image is png file
        /// </summary>
        Png,

        /// <summary>
        /// Unknown image type
        /// </summary>
        Unknown,

        /// <summary>
        /// Image type is well known but not supported
        /// </summary>
        NotSupported
    }

    /// <summary>
    /// Busy mode.
    /// </summary>
    public enum IsBusyMode
    {
        /// <summary>
        /// Application bar progress in the top.
        /// </summary>
        TopUntilStopped,

        /// <summary>
        /// Full screen progress.
        /// </summary>
        FullScreenUntilStopped,

        /// <summary>
        /// Application bar progress until processed.
        /// </summary>
        TopUntilProcessed,

        /// <summary>
        /// Full screen progress until processed.
        /// </summary>
        FullScreenUntilProcessed
    }

    /// <summary>
    /// Storage and navigation query-string keys. Values saved under these keys in storage are read
    /// back by these same strings, so changing a value orphans any data already stored.
    /// </summary>
    public static class Keys
    {
        public const string DofFtu = "dofFTU";
        public const string SaveFtu = "saveFTU";
        public const string IsolatedstorageImageFile = "imageData";
        public const string ImagePathKey = "imagePath";
        public const string ImageAdjustKey = "ImageAdjust";
        public const string ImageNameKey = "imageName";
        public const string ImageCurrentRoi = "ImageCurrentRoi";
        public const string LaunchTypeKey = "Type";
        public const string EditModeKey = "EditMode";
        public const string PhotolibKey = "PhotoLib";
        public const string LatestEditedPictures = "LatestEditedPictures";
        public const string FileIdKey = "FileId";
        public const string FilePathKey = "FilePath";
        /// <summary>
        /// The query-string keys include their trailing "=" or full "Action=..." text, so they are
        /// matched as literal substrings rather than as parameter names.
        /// </summary>
        public const string FileIdQueryStringKey = "FileId=";
        public const string LumiaAppEditQueryStringKey = "token=";
        public const string LumiaAppRichMediaEditQueryStringKey = "Action=RichMediaEdit";
        public const string PhotosOrPanoramaAppEditQueryStringKey = "Action=EditPhotoContent";
        public const string FileNameQueryStringKey = "FileName=";
    }

    /// <summary>
    /// Mask edit mode
    /// </summary>
    public enum MaskEditMode
    {
        /// <summary>
        /// Mask edit in drawing mode
        /// </summary>
        Drawing,

        /// <summary>
        /// Mask edit in erasing mode
        /// </summary>
        Erasing,

        /// <summary>
        /// Mask edit in non active mode
        /// </summary>
        None
    }

    /// <summary>
    /// MasterFileType
    /// </summary>
    public enum MasterFileType
    {
        /// <summary>
        /// Highress file
        /// </summary>
        Highress,

        /// <summary>
        /// Original file that is stored in Dot.Orig folder
        /// </summary>
        DotOrig,

        /// <summary>
        /// No master file
        /// </summary>        
        None
    }

    /// <summary>
    /// ModuleClosingMode
    /// </summary>
    public enum ModuleClosingMode
    {
        /// <summary>
        /// Unset all buttons
        /// </summary>
        UnsetAllButtons = 0,

        /// <summary>
        /// Keep previous state.
        /// </summary>
        KeepButtonState
    }

    /// <summary>
    /// Enum to determine query string parametrs
    /// </summary>
    public enum QueryStringMode
    {
        /// <summary>
        /// No valid query string parameters is provided
        /// </summary>
        None = 0,

        /// <summary>
        /// Parameter contains Media library file id that is provided in query string
        /// </summary>
        Id,

        /// <summary>
        /// Parameter contains file path
        /// </summary>
        Path
    }

    /// <summary>
    /// Saving mode
    /// </summary>
    public enum SavingMode
    {
        /// <summary>
        /// Save as copy
        /// </summary>
        SaveAsCopy,

        /// <summary>
        /// Replace/overwrite orignal file. 
        /// </summary>
        Replace,
    }

    /// <summary>
    /// Saving Origin
    /// </summary>
    public enum SavingOrigin
    {
        /// <summary>
        /// Save image from Application bar menu 
        /// </summary>
        FromMenu,

        /// <summary>
        /// Saving image from dialog
        /// </summary>
        FromDialog
    }
}
