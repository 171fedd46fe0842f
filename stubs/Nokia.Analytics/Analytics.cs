// Stand-in for the analytics service (Nokia.Analytics): it takes the app's sessions, screens and user activities, sends nothing and prints the activities on standard error.
using System.Collections.Generic;

namespace Nokia.Analytics
{
    public enum AnalyticsConsentStatus
    {
        Given
    }

    public class AnalyticsConfiguration
    {
        public int MinimumBundleSize { get; set; }

        public int MaximumBundlesInCache { get; set; }

        public string ApplicationLanguage { get; set; }
    }

    public class AnalyticsPrivacyInfo
    {
        public AnalyticsConsentStatus ApplicationSpecificConsent { get; set; }
    }

    public class AnalyticsHandle
    {
        public AnalyticsConfiguration Configuration { get; } = new AnalyticsConfiguration();

        public AnalyticsPrivacyInfo PrivacyInfo { get; } = new AnalyticsPrivacyInfo();

        /// <summary>
        /// Makes the handle for the app and hands it to the proxy, which reports it at once.
        /// </summary>
        public static void BeginGetInstanceAsync(string appKey, string applicationName, string version, AnalyticsHandleAsyncProxy proxy)
        {
            proxy.Complete(new AnalyticsHandle());
        }

        public static void Activate(string screen)
        {
        }

        public static void Deactivate(string screen)
        {
        }
    }

    public class AnalyticsHandleAsyncInstanceArgs
    {
        public enum Result
        {
            OK
        }

        internal AnalyticsHandleAsyncInstanceArgs(AnalyticsHandle handle)
        {
            Handle = handle;
        }

        public Result ConstructionResult { get; } = Result.OK;

        public AnalyticsHandle Handle { get; }
    }

    public delegate void AnalyticsHandleConstructed(AnalyticsHandleAsyncInstanceArgs e);

    public class AnalyticsHandleAsyncProxy
    {
        public event AnalyticsHandleConstructed HandleConstructionNotification;

        public AnalyticsHandle Handle { get; private set; }

        internal void Complete(AnalyticsHandle handle)
        {
            Handle = handle;
            HandleConstructionNotification?.Invoke(new AnalyticsHandleAsyncInstanceArgs(handle));
        }

        public void Start(string screen, object parameters)
        {
        }

        public void Stop(string screen)
        {
        }

        /// <summary>
        /// Prints the activity on standard error.
        /// </summary>
        public void LogUserActivity(string screen, string eventIdentifier, AnalyticsCustomParameters parameters)
        {
            System.Console.Error.WriteLine("analytics: " + screen + " " + eventIdentifier
                + (parameters != null ? string.Concat(System.Linq.Enumerable.Select(parameters, p => " " + p.Key + "=" + p.Value)) : string.Empty));
        }
    }

    public class AnalyticsCustomParameters : Dictionary<string, object>
    {
    }
}
