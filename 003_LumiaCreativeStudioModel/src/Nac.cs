using System;
using System.Collections.Generic;
using System.Globalization;

using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model.Contracts;

using Nokia.Analytics;

using BlurEffectType = Lumia.CreativeStudio.FiltersPipeline.BlurEffectType;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Forwards session and user-activity events to Nokia Analytics. Every public method checks the
    /// proxy for null first, so if the constructor fails the instance still works and simply logs
    /// nothing.
    /// </summary>
    public class Nac : INac
    {
        /// <summary>
        /// Stays null when construction throws. The null checks in the public methods depend on
        /// that.
        /// </summary>
        private readonly AnalyticsHandleAsyncProxy _analyticsHandle;
        private readonly string _firstScreen;

        /// <summary>
        /// Applied to the handle's configuration only after asynchronous construction succeeds.
        /// </summary>
        private const int MinimumBundleSize = 20;
        private const int MaximumBundlesInCache = 10;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="applicationName">Application name. Should match with naming in application file</param>
        /// <param name="firstScreen">Name of the first screen of application</param>
        /// <param name="appkey">Appkey from naming file</param>
        /// <param name="version">Version number from naming file</param>
        public Nac(string applicationName, string firstScreen, string appkey, string version)
        {
            // Any exception is swallowed so that analytics setup can never stop the application
            // from starting.
            try
            {

                _firstScreen = firstScreen;

                _analyticsHandle = new AnalyticsHandleAsyncProxy();
                // Subscribe before BeginGetInstanceAsync. The completion callback could fire
                // before a later subscription was attached, and the configuration would then never
                // be applied.
                _analyticsHandle.HandleConstructionNotification += AsyncAnalyticConstructionCompleted;
                AnalyticsHandle.BeginGetInstanceAsync(appkey, applicationName, version, _analyticsHandle);
            }
            catch (Exception)
            {
                // Logging failed - nothing to do because the logging should not ever affect to other operations
                // eat exception
            }
        }

        /// <summary>
        /// Starts session logging
        /// </summary>
        public void Start()
        {
            if (_analyticsHandle != null)
            {
                _analyticsHandle.Start(_firstScreen, null);
            }
        }

        /// <summary>
        /// Activates session logging
        /// </summary>
        public void Activate()
        {
            if (_analyticsHandle != null)
            {
                // Activate and Deactivate use the static AnalyticsHandle API keyed by the first
                // screen name, not the proxy instance.
                AnalyticsHandle.Activate(_firstScreen);
                // Consent is set again on every activation, not only when construction completes.
                _analyticsHandle.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Given;
            }
        }

        /// <summary>
        /// Pauses and store current session logging
        /// </summary>
        public void Deactivate()
        {
            if (_analyticsHandle != null)
            {
                AnalyticsHandle.Deactivate(_firstScreen);
            }
        }

        /// <summary>
        /// Stops logging session
        /// </summary>
        public void Stop()
        {
            if (_analyticsHandle != null)
            {
                _analyticsHandle.Stop(_firstScreen);
            }
        }

        /// <summary>
        /// Log user actions
        /// </summary>
        /// <param name="screenName">Screen/page name where user actions is performed</param>
        /// <param name="eventIdentifier">Event name</param>
        /// <param name="parameters">Custom data that user want to log</param>
        public void LogUserActivity(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
            if (_analyticsHandle != null)
            {
                AnalyticsCustomParameters p = FormCustomParameters(parameters);
                _analyticsHandle.LogUserActivity(screenName, eventIdentifier, p);
            }
        }

        /// <summary>
        /// Logs one "ImageSaved" event. SaveMethod, SavingMode and AspectRatio are always present.
        /// The other keys are added only for adjustments and effects that differ from their neutral
        /// value, so an unedited save carries just those three. Context, its ImageAdjust and its
        /// Photo must be non-null, because this method is not guarded.
        /// </summary>
        public void LogSaveActionToNac(string description, string mode, IEditingContext context)
        {
            var aP = context.ImageAdjust;
            var d = new Dictionary<string, object>
                        {
                            {"SaveMethod", description},
                            {"SavingMode", mode},
                            {"AspectRatio", AspectRatioHelper.GetAspectRatio(context.Photo.AspectRatio).ToString()}
                        };
            if (aP.AutoFix)
            {
                d.Add("Autofix", "True");
            }

            if (aP.Brightness != 0)
            {
                d.Add("Brightness", ConvertAdjustmentValueToText(aP.Brightness, SliderItemConfigurations.AdjustSliderConfiguration));
            }

            if (aP.Shadows != 0)
            {
                d.Add("Shadows", ConvertAdjustmentValueToText(aP.Shadows, SliderItemConfigurations.AdjustSliderConfiguration));
            }

            if (aP.VibranceAndDesaturation != 0)
            {
                // The misspelled key names here and below are the names sent to analytics.
                // Renaming them splits the historical data.
                d.Add("VibranceAdnDesaturation", ConvertAdjustmentValueToText(aP.VibranceAndDesaturation, SliderItemConfigurations.AdjustSliderConfiguration));
            }

            if (aP.ColorTone != 0)
            {
                d.Add("Temperature", ConvertAdjustmentValueToText(aP.ColorTone, SliderItemConfigurations.AdjustSliderConfiguration));
            }

            if (aP.Clarity != 0)
            {
                d.Add("Clarity", ConvertAdjustmentValueToText(aP.Clarity, SliderItemConfigurations.AdjustSliderConfiguration));
            }

            if (aP.Effect != EffectType.NoEffect)
            {
                d.Add("Effect", aP.Effect.ToString());
            }

            if (aP.BlurEffect.BlurType != BlurEffectType.NoBlur)
            {
                d.Add("BlurType", aP.BlurEffect.BlurType.ToString());
                // Blur levels use the blur slider's scale, not the adjust slider's scale.
                d.Add("BlurLevel", ConvertAdjustmentValueToText(aP.BlurEffect.BlurLevel, SliderItemConfigurations.BlurSliderItemConfiguration));
            }

            if (aP.DofEffect.HasMask)
            {
                d.Add("DepthOfFielBlurdMode", aP.DofEffect.BlurMode.ToString());
                d.Add("DepthOfFieldBlurLevel", ConvertAdjustmentValueToText(aP.DofEffect.BlurLevel, SliderItemConfigurations.BlurSliderItemConfiguration));
            }

            if (aP.ColorPopEffect.HasMask)
            {
                // These three values are logged as booleans, not as "True" strings like the other
                // flags.
                d.Add("ColorPopDominantColorsSelected", aP.ColorPopEffect.IsDominantColorSelected);
                d.Add("ColorPopFlooded", aP.ColorPopEffect.IsFlooded);
                d.Add("ColorPopManuallyEdited", aP.ColorPopEffect.IsManuallyEdited);
            }


            if (aP.RedEyesEffect.IsRedEyesRemoved)
            {
                d.Add("RedEyesRemoved", "True");
            }

            // Goes through LogUserActivity, so nothing is logged when the handle failed to
            // construct.
            LogUserActivity("ImageEditorPage", "ImageSaved", d);
        }

        /// <summary>
        /// Log user session activity. 
        /// </summary>
        /// <param name="screenName">Screen/page name where user actions is performed</param>
        /// <param name="eventIdentifier">Event name</param>
        /// <param name="parameters">Custom data that user want to log</param>
        public void LogPrimaryData(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
            if (_analyticsHandle != null)
            {
                AnalyticsCustomParameters p = FormCustomParameters(parameters);
                _analyticsHandle.LogUserActivity(screenName, eventIdentifier, p);
            }
        }

        /// <summary>
        /// Maps an internal value linearly onto the slider's UI range and rounds it. For example,
        /// internal range -1..1 with UI range -100..100 turns 0.25 into "25". Any result in [-0.5,
        /// 0.5) becomes "0", which also avoids a "-0" string. MaxValue must differ from MinValue,
        /// otherwise the division yields Infinity or NaN.
        /// </summary>
        private static string ConvertAdjustmentValueToText(double value, SliderItemConfiguration conf)
        {
            double d = (value - conf.MinValue) * (conf.UiMaxValue - conf.UiMinValue) / (conf.MaxValue - conf.MinValue) +
                       conf.UiMinValue;
            if (d >= -0.5 && d < 0.5)
            {
                return "0";
            }

            // InvariantCulture keeps the logged numbers identical whatever the device culture.
            return Math.Round(d).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs when asynchronous construction completes. On any result other than OK, or when
        /// there is no handle, nothing is configured and later logging goes through an unconfigured
        /// proxy.
        /// </summary>
        private static void AsyncAnalyticConstructionCompleted(AnalyticsHandleAsyncInstanceArgs e)
        {
            if (e.ConstructionResult == AnalyticsHandleAsyncInstanceArgs.Result.OK && e.Handle != null)
            {
                e.Handle.Configuration.MinimumBundleSize = MinimumBundleSize;
                e.Handle.Configuration.MaximumBundlesInCache = MaximumBundlesInCache;
                e.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Given;

                // setting e.Handle.Configuration.ApplicationLanguage is considered user activity and doing the setting in delegate guarantees that the setting is called through out the initialization sequence
                e.Handle.Configuration.ApplicationLanguage = CultureInfo.CurrentCulture.Name;
            }
        }

        /// <summary>
        /// Returns null for null input, so events without parameters send no custom data. Values
        /// are copied in dictionary enumeration order.
        /// </summary>
        private static AnalyticsCustomParameters FormCustomParameters(Dictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                return null;
            }

            AnalyticsCustomParameters customParams = new AnalyticsCustomParameters();
            foreach (KeyValuePair<string, object> kvp in parameters)
            {
                customParams.Add(kvp.Key, kvp.Value);
            }
            return customParams;

        }
    }
}
