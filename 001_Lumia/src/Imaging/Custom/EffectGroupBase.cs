using System;
using Windows.Foundation;

namespace Lumia.Imaging.Custom
{    
    /// <summary>
    /// Represents a group of effects that encapsulates them to a single composition which can be injected to a composition chain.
    /// Group exports incorporate properties that can be used to modify the parameters however the imports remain read-only.
    /// </summary>
    public abstract class EffectGroupBase : IImageProvider, IImageConsumer, IDisposable, IEffectGroup
    {
        /// <summary>
        /// Null means disposed, and ThrowIfDisposed relies on this field alone.
        /// </summary>
        private EffectGroupAdapter m_effectGroupAdapter;

        #region Constructors/Destructor
        
        /// <summary>
        /// Creates an instance of the EffectGroupBase class
        /// </summary>
        protected EffectGroupBase()
        {
            m_effectGroupAdapter = new EffectGroupAdapter(this, this);
        }

        /// <summary>
        /// Creates an instance of the EffectGroupBase with a predefined source
        /// </summary>
        /// <param name="source">The source image provider</param>
        protected EffectGroupBase(IImageProvider source)
        {
            m_effectGroupAdapter = new EffectGroupAdapter(this, this);
            // The adapter must exist before the source can be forwarded to it.
            m_effectGroupAdapter.Source = source;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~EffectGroupBase()
        {
            // The finalizer path still releases the adapter, since Dispose(bool) ignores its
            // argument here.
            Dispose(false);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when EffectGroupBase can load itself asynchronously.
        /// </summary>
        protected virtual IAsyncAction LoadAsync()
        {
            // Null means there is nothing to load.
            return null;
        }

        /// <summary>
        /// EffectGroupBase implementation to create a processing chain inside this group.
        /// </summary>
        /// <param name="groupSource">The source image which is provided to the group by the user</param>
        /// <returns>Return first effect of the composition pipeline to be injected.</returns>
        protected abstract IImageProvider PrepareGroup(IImageProvider groupSource);

        /// <param name="disposing">Has the value <b>true</b> if called from Dispose; otherwise, <b>false</b>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Clearing the field marks the object as disposed; a second call finds null and does
            // nothing.
            DisposeAndSetNull(ref m_effectGroupAdapter);
        }

        /// <summary>
        /// Prevents method being called if the object has been already been disposed.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            // The cast to object forces a reference comparison and bypasses any user-defined
            // equality operator.
            if ((object)m_effectGroupAdapter == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Calls dispose method if IDDisposable and sets null.
        /// </summary>
        /// <typeparam name="T">The type of the field.</typeparam>
        /// <param name="field">The field to dispose and clear.</param>
        protected void DisposeAndSetNull<T>(ref T field) where T : class
        {
            // Fields that are not IDisposable, or are already null, are only cleared.
            var dis = field as IDisposable;
            if (dis != null)
                dis.Dispose();
            field = default(T);
        }

        #endregion

        #region Interface implementations

        #region IImageProvider

        IAsyncOperation<Bitmap> IImageProvider.GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return m_effectGroupAdapter.GetBitmapAsync(bitmap, outputOption);
        }

        IAsyncOperation<ImageProviderInfo> IImageProvider.GetInfoAsync()
        {
            return m_effectGroupAdapter.GetInfoAsync();
        }

        bool IImageProvider.Lock(RenderRequest renderRequest)
        {
            return m_effectGroupAdapter.Lock(renderRequest);
        }

        IAsyncAction IImageProvider.PreloadAsync()
        {
            return m_effectGroupAdapter.PreloadAsync();
        }

        #endregion

        #region IImageConsumer

        /// <summary>
        /// Gets or sets the image source for the effect group.
        /// </summary>
        public IImageProvider Source
        {
            get 
            {
                // Throws ObjectDisposedException after Dispose instead of reaching a null adapter.
                ThrowIfDisposed();
                return m_effectGroupAdapter.Source; 
            }
            set 
            {
                ThrowIfDisposed();
                m_effectGroupAdapter.Source = value;
            }
        }

        #endregion

        #region IEffectGroup

        IAsyncAction IEffectGroup.LoadAsync()
        {
            return LoadAsync();
        }

        IImageProvider IEffectGroup.PrepareGroup(IImageProvider groupSource)
        {
            return PrepareGroup(groupSource);
        }

        #endregion

        #endregion

        #region IDisposable support
        /// <summary>
        /// Releases all resources used by an object. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
