using System;
using System.Collections.Generic;
using System.Threading;
using Windows.Foundation;
using System.Linq;
using Lumia.Imaging;

namespace Lumia.Imaging.Custom
{
    /// <summary>
    /// Represents a custom filter where the user defines the calculation of the filter effect.
    /// </summary>
    public abstract class CustomFilterBase : ICustomFilter2, ICustomFilter, IFilter, IDisposable
    {
        /// <summary>
        /// The complete set that InitializeSupportedColorModes accepts; any other mode in the
        /// constructor argument throws.
        /// </summary>
        private static readonly ColorMode[] AllowedColorModes = new[] { ColorMode.Ayuv4444, ColorMode.Bgra8888 };
        private ColorMode[] m_supportedColorModes;
        private CustomFilterAdapter m_customFilterAdapter;
        /// <summary>
        /// Each thread gets its own SessionInfo, so blocks processed at the same time on different
        /// threads never see each other's image size, color mode or state. The false argument turns
        /// off tracking of values across threads.
        /// </summary>
        private ThreadLocal<SessionInfo> m_threadLocalSessionInfo;

        /// <summary>
        /// Called when filter needs to process pixels.
        /// </summary>
        /// <param name="sourcePixelRegion">Pixel region to be processed.</param>
        /// <param name="targetPixelRegion">Target pixel region that has the same dimensions and bounds as the <paramref name="sourcePixelRegion"/> where the result must be written.</param>
        protected abstract void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion);

        /// <summary>
        /// Creates an instance of the class with desired block margins, wrapping behavior and preferred color mode.
        /// </summary>
        /// <param name="blockMargins">
        /// A margin specifying the preferred block margins in pixels relative to its bounds.
        /// Even when <paramref name="wrapBorders"/> is <b>true</b> the margins are not wrapped.
        /// </param>
        /// <param name="wrapBorders">
        /// When <b>true</b>, sets the filter to wrap image borders. This will cause the processed blocks to wrap
        /// horizontally and vertically (blocks on left border to contain also pixels from right border), and pixel values on
        /// borders will take into account the opposite sides.
        /// </param>
        /// <param name="supportedColorModes">
        /// The supported color modes in preferred order. May not be <b>null</b>. Only the <see cref="ColorMode.Bgra8888"/> and <see cref="ColorMode.Ayuv4444"/>
        /// are supported. If other values are given, an <see cref="System.ArgumentOutOfRangeException"/> is thrown. If no color modes are given, an <see cref="System.ArgumentException"/> is thrown.
        /// </param>
        protected CustomFilterBase(Margins blockMargins, bool wrapBorders, IEnumerable<ColorMode> supportedColorModes)
        {
            m_threadLocalSessionInfo = new ThreadLocal<SessionInfo>(false);
            m_customFilterAdapter = new CustomFilterAdapter(this)
            {
                BlockMargins = blockMargins,
                WrapBorders = wrapBorders
            };

            InitializeSupportedColorModes(supportedColorModes);
        }

        private void InitializeSupportedColorModes(IEnumerable<ColorMode> supportedColorModes)
        {
            // Distinct keeps the first occurrence of each mode in order, so the caller's
            // preference order survives and index 0 stays the fallback a session uses. A null
            // sequence throws ArgumentNullException from Distinct.
            m_supportedColorModes = supportedColorModes.Distinct().ToArray();
            // An empty sequence is rejected because a session always needs a mode at index 0.
            if (!m_supportedColorModes.Any())
            {
                throw new ArgumentException("No color modes specified.", "supportedColorModes");
            }
            // Except leaves only the modes outside the allowed pair, so any leftover means an
            // unsupported mode was passed.
            if (m_supportedColorModes.Except(AllowedColorModes).Any())
            {
                throw new ArgumentOutOfRangeException("supportedColorModes", "Only Bgra8888 and Ayuv4444 are supported.");
            }
        }

        #region Thread-local session implementation details

        /// <summary>
        /// A mutable holder, one per thread, that is overwritten before every block rather than
        /// recreated.
        /// </summary>
        internal class SessionInfo
        {
            public Size ImageSize;
            public ColorMode AcceptedColorMode;
            public object SessionState;
        }

        /// <summary>
        /// The size of the image to be filtered. Only available during <see cref="OnProcess(PixelRegion, PixelRegion)"/> calls.
        /// </summary>
        /// <seealso cref="ICustomFilter2.CreateSession"/>
        protected Size ImageSize
        {
            get
            {
                // The empty size is returned only on a thread that has never processed a block.
                // After that, the value from that thread's last block stays readable, since
                // nothing clears it.
                if (m_threadLocalSessionInfo.IsValueCreated == false)
                {
                    return new Size();
                }
                return m_threadLocalSessionInfo.Value.ImageSize;
            }
        }

        /// <summary>
        /// The accepted color mode. Only available during <see cref="OnProcess(PixelRegion, PixelRegion)"/> calls.
        /// For example the filter just promised high color depth but the <see cref="OnProcess(PixelRegion, PixelRegion)"/> method still wants to
        /// verify that the accepted mode was indeed high color depth.
        /// </summary>
        /// <seealso cref="OnProcess(PixelRegion, PixelRegion)"/>
        /// <seealso cref="ICustomFilter2.CreateSession"/>
        protected ColorMode AcceptedColorMode
        {
            get
            {
                if (m_threadLocalSessionInfo.IsValueCreated == false)
                {
                    // default(ColorMode) is the enum's zero value, which need not be either
                    // supported mode.
                    return default(ColorMode);
                }
                return m_threadLocalSessionInfo.Value.AcceptedColorMode;
            }
        }

        /// <summary>
        /// Gets the session state. See <see cref="CreateSessionState"/> and <see cref="OnProcess(PixelRegion, PixelRegion)"/>.
        /// </summary>
        protected object SessionState
        {
            get
            {
                if (m_threadLocalSessionInfo.IsValueCreated == false)
                {
                    // This null cannot be told apart from a session whose CreateSessionState
                    // returned null.
                    return null;
                }
                return m_threadLocalSessionInfo.Value.SessionState;
            }
        }

        /// <summary>
        /// One thread may process blocks from different sessions in turn, so the session values are
        /// copied into this thread's SessionInfo before every block and not once per session.
        /// </summary>
        internal void OnProcessFromSession(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion, CustomFilterSession customFilterSession)
        {
            SessionInfo sessionInfo;
            if (m_threadLocalSessionInfo.IsValueCreated)
            {
                sessionInfo = m_threadLocalSessionInfo.Value;
            }
            else
            {
                sessionInfo = new SessionInfo();
                // Created lazily on the first block this thread processes.
                m_threadLocalSessionInfo.Value = sessionInfo;
            }
            sessionInfo.ImageSize = customFilterSession.ImageSize;
            sessionInfo.AcceptedColorMode = customFilterSession.AcceptedColorMode;
            sessionInfo.SessionState = customFilterSession.SessionState;
            // OnProcess must run after the copy, because ImageSize, AcceptedColorMode and
            // SessionState read this thread's SessionInfo.
            OnProcess(sourcePixelRegion, targetPixelRegion);
        }

        #endregion // Thread-local session implementation details

        #region Emitting interface implementation

        /// <summary>
        /// Called when the filter is prepared. Optionally returns an asynchronous action that finishes the preparation.
        /// </summary>
        /// <returns>The async action which is resolved when preparation finishes, or null if not needed.</returns>
        /// <seealso cref="CreateSessionState"/>
        protected virtual IAsyncAction OnPrepareAsync()
        {
            return null;
        }

        /// <summary>
        /// Called when a processing session is created. The returned object is kept by the session
        /// and can be read through <see cref="SessionState"/> while <see cref="OnProcess"/> is called
        /// for blocks processed by that session.
        /// </summary>
        /// <returns>The created state object. Can be <b>null</b>, too.</returns>
        /// <seealso cref="OnPrepareAsync"/>
        protected virtual object CreateSessionState()
        {
            return null;
        }

        IAsyncAction ICustomFilter.PrepareAsync()
        {
            return OnPrepareAsync();
        }

        ICustomFilterResponse ICustomFilter.BeginProcessing(ICustomFilterRequest request)
        {
            // ICustomFilter's block entry points are not used; processing goes through
            // ICustomFilter2.CreateSession, so reaching either of them throws.
            throw new NotSupportedException("Blocks are processed through sessions.");
        }

        void ICustomFilter.ProcessBlock(CustomFilterBlockParameters blockParameters)
        {
            throw new NotSupportedException("Blocks are processed through sessions.");
        }

        #endregion // Emitting interface implementation

        #region Main thread implementation

        IAsyncAction IFilter.PrepareAsync()
        {
            return m_customFilterAdapter.PrepareAsync();
        }

        void IFilter.Apply(IFilterEffect filterEffect)
        {
            m_customFilterAdapter.Apply(filterEffect);
        }

        bool IFilter.Lock(RenderRequest renderRequest)
        {
            return m_customFilterAdapter.Lock(renderRequest);
        }

        ICustomFilterSession ICustomFilter2.CreateSession()
        {
            // Called once per session, so each session carries its own state object, while all
            // sessions share the validated color mode array.
            var sessionState = CreateSessionState();
            return new CustomFilterSession(this, m_supportedColorModes, sessionState);
        }

        #endregion // Main thread implementation

        #region Cleanup

        /// <param name="disposing">Has the value <b>true</b> if called from Dispose; otherwise, <b>false</b>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs on both Dispose paths; DisposeAndSetToNull makes repeated calls harmless.
            DisposableHelper.DisposeAndSetToNull(ref m_customFilterAdapter);
            DisposableHelper.DisposeAndSetToNull(ref m_threadLocalSessionInfo);
        }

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
