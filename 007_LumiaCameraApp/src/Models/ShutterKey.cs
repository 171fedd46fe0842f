using System;
using Lumia.TracingLib;
using Windows.Phone.UI.Input;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// ShutterKey class implements the IShutterKey interface.
    /// </summary>
    public class ShutterKey : IShutterKey
    {
        private object m_mutex;
        private bool m_isActive;

        /// <summary>
        /// Gets called when half-pressed event is fired.
        /// </summary>
        public event EventHandler HalfPressed;

        /// <summary>
        /// Gets called when fully-pressed event is fired.
        /// </summary>
        public event EventHandler FullyPressed;

        /// <summary>
        /// Gets called when released event is fired.
        /// </summary>
        public event EventHandler Released;

        /// <summary>
        /// Constructor of the ShutterKey class.
        /// </summary>
        public ShutterKey()
        {
            // Subscribing to the static HardwareButtons events keeps this instance referenced for
            // the app's lifetime, since nothing here unsubscribes. Events arriving before Activate
            // are dropped because m_isActive starts false.
            HardwareButtons.CameraPressed += HardwareButtons_CameraPressed;
            HardwareButtons.CameraHalfPressed += HardwareButtons_CameraHalfPressed;
            HardwareButtons.CameraReleased += HardwareButtons_CameraReleased;

            // The mutex is created after the subscriptions, so a button event raised in between
            // would lock on null and throw.
            m_mutex = new object();
        }

        /// <summary>
        /// Activate
        /// </summary>
        public void Activate()
        {
            lock (m_mutex)
            {
                m_isActive = true;
            }
        }

        /// <summary>
        /// Deactivate
        /// </summary>
        public void Deactivate()
        {
            lock (m_mutex)
            {
                m_isActive = false;
            }
        }

        /// <summary>
        /// Both values come straight from the native camera key layer. The return value reports
        /// whether they were obtained, so the out values should only be used when it is true.
        /// </summary>
        public bool GetLastPressTime(out int timestamp, out int duration)
        {
            return Native.CameraKey.GetLastKeyPressTime(out timestamp, out duration);
        }

        public bool GetLastReleaseTime(out int timestamp)
        {
            return Native.CameraKey.GetLastKeyUpTime(out timestamp);
        }

        private void HardwareButtons_CameraPressed(object sender, CameraEventArgs e)
        {
            Tracer.Print("HardwareButtons.CameraPressed");
            // Listeners are invoked while m_mutex is held, so Activate or Deactivate from another
            // thread waits until the handler returns. A Deactivate that completes therefore
            // guarantees no further callbacks from this instance.
            lock (m_mutex)
            {
                if (m_isActive)
                {
                    if (FullyPressed != null)
                    {
                        // Listeners receive the hardware button's sender and null event args,
                        // never the CameraEventArgs, so handlers must not dereference the args.
                        FullyPressed(sender, null);
                    }
                }
            }
        }

        private void HardwareButtons_CameraHalfPressed(object sender, CameraEventArgs e)
        {
            Tracer.Print("HardwareButtons.CameraHalfPressed");
            lock (m_mutex)
            {
                if (m_isActive)
                {
                    if (HalfPressed != null)
                    {
                        HalfPressed(sender, null);
                    }
                }
            }
        }

        private void HardwareButtons_CameraReleased(object sender, CameraEventArgs e)
        {
            Tracer.Print("HardwareButtons.CameraReleased");
            lock (m_mutex)
            {
                if (m_isActive)
                {
                    if (Released != null)
                    {
                        Released(sender, null);
                    }
                }
            }
        }
    }
}
