namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Snapshots the editing context's adjustments and crop region so that later edits can be
    /// detected.
    /// </summary>
    public class ImageDirtyService
    {
		#region Fields
        private EditingContextFactory _ctxFactory;
        private ImageAdjustParams _imageParams;
        private SinglePhotoViewerUserControl.RegionOfInterest _regionOfInterest;
		 #endregion
		 
		 #region Public methods
        /// <summary>
        /// Reset must have been called with a context that was non-null at the time, or the
        /// snapshot fields are still null and the comparison throws.
        /// </summary>
        public bool IsDirty()
        {
            if (this._ctxFactory == null)
            {
                throw new System.NullReferenceException("ContextFactory member null, Call Reset before using this method");
            }
            var ctx = this._ctxFactory.CurrentContext;
            return !this._imageParams.Equals(ctx.ImageAdjust) || !this._regionOfInterest.Equals(ctx.CurrentRegionOfInterest);
        }

        /// <summary>
        /// When the factory has no current context, the factory is stored but the previous snapshot
        /// is kept.
        /// </summary>
        public void Reset(EditingContextFactory ctxFactory)
        {
            this._ctxFactory = ctxFactory;
            var ctx = ctxFactory.CurrentContext;
            if (ctx != null)
            {
                this._imageParams = ctx.ImageAdjust.Clone();
                this._regionOfInterest = ctx.CurrentRegionOfInterest.Clone();
            }
        }
		#endregion
    }
}
