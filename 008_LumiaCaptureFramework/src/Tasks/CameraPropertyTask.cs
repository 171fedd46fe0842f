using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Applies one capture property chosen by m_property. The value's boxed type must match that
    /// property.
    /// </summary>
    public class CameraPropertyTask : CameraTask
    {
        private CameraCaptureProperty m_property;
        private object m_value;

        public CameraPropertyTask(ICamera camera, CameraCaptureProperty property, object value)
            : base(camera)
        {
            m_property = property;
            m_value = value;
        }

        public async override Task RunAsync()
        {
            var done = true;

            // Async setters only store their action here. It is awaited once after the switch, so
            // one try block covers all of them.
            Windows.Foundation.IAsyncAction t_action = null;

            switch (m_property)
            {
                case CameraCaptureProperty.SceneMode:
                    // Casts and async calls made inside the switch are outside any try block. A
                    // wrong value type therefore throws out of RunAsync, and OnDone is never
                    // reached.
                    t_action = Camera.SetSceneModeAsync((CameraSceneMode)m_value);
                    break;

                case CameraCaptureProperty.Flash:
                    // For flash, null means auto flash. Otherwise the value must be a boxed bool.
                    if (m_value == null)
                    {
                        try
                        {
                            // Flash, assist light and torch are synchronous, so each one catches
                            // its own exception and leaves t_action null.
                            Camera.SetAutoFlash();
                        }
                        catch (Exception) { done = false; }
                        break;
                    }

                    var t_enable = (bool)m_value;

                    try
                    {
                        Camera.SetFlash(t_enable);
                    }
                    catch (Exception) { done = false; }
                    break;

                case CameraCaptureProperty.FocusAssistLight:
                    try
                    {
                        Camera.SetAssistLight((bool)m_value);
                    }
                    catch (Exception) { done = false; }
                    break;

                case CameraCaptureProperty.Torch:
                    try
                    {
                        Camera.SetTorch((bool)m_value);
                    }
                    catch (Exception) { done = false; }
                    break;

                case CameraCaptureProperty.WhiteBalance:
                    t_action = Camera.SetWhiteBalanceAsync((CameraWhiteBalance)m_value);
                    break;

                case CameraCaptureProperty.ExposureCompensation:
                    t_action = Camera.SetExposureCompensationAsync((float)m_value);
                    break;

                // FocusDistanceValue needs a boxed uint. The Auto and Infinite cases ignore
                // m_value.
                case CameraCaptureProperty.FocusDistanceValue:
                    t_action = Camera.SetFocusDistanceAsync((uint)m_value);
                    break;

                case CameraCaptureProperty.FocusDistanceAuto:
                    t_action = Camera.SetAutoFocusDistanceAsync();
                    break;

                case CameraCaptureProperty.FocusDistanceInfinite:
                    t_action = Camera.SetInfiniteFocusDistanceAsync();
                    break;

                case CameraCaptureProperty.Iso:
                    // For ISO and exposure time, null selects the auto mode. Other values must be
                    // boxed uint.
                    if (m_value == null)
                    {
                        t_action = Camera.SetAutoIsoAsync();
                    }
                    else
                    {
                        t_action = Camera.SetIsoAsync((uint)m_value);
                    }
                    break;

                case CameraCaptureProperty.ExposureTime:
                    if (m_value == null)
                    {
                        t_action = Camera.SetAutoExposureTimeAsync();
                    }
                    else
                    {
                        t_action = Camera.SetExposureTimeAsync((uint)m_value);
                    }
                    break;
            }

            try
            {
                // t_action stays null for the synchronous cases and for any property that is not
                // listed. An unlisted property reports success without doing anything.
                if (t_action != null)
                {
                    await t_action;
                }
            }
            catch (Exception) { done = false; }

            OnDone(done, false);
        }
    }
}
