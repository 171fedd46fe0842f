using System.Collections.Generic;

namespace Lumia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Public interface for event activity logging.
    /// </summary>
    public interface INac
    {
        /// <summary>
        /// Starts logging current session.
        /// </summary>
        void Start();

        /// <summary>
        /// Activates logging current session. E.g. start after pause.
        /// </summary>
        void Activate();

        /// <summary>
        /// Pauses current session to application storage.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Stops current session. Natural way for stopping application.
        /// </summary>
        void Stop();

        /// <summary>
        /// Logs user activity. There is dictionary for custom data parameters.
        /// </summary>
        /// <param name="screenName">Screen name where user actions are done</param>
        /// <param name="eventIdentifier">Performed action type</param>
        /// <param name="parameters">Additional action data</param>
        void LogUserActivity(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null);

        /// <summary>
        /// Logs user activity spesifically for save action
        /// </summary>
        /// <param name="description">Action description</param>
        /// <param name="mode">Save mode</param>
        /// <param name="context">Editing context</param>
        void LogSaveActionToNac(string description, string mode, IEditingContext context);
        
        /// <summary>
        /// Logs user activity for session and other important analytics
        /// </summary>
        /// <param name="screenName">Screen name where user actions are done</param>
        /// <param name="eventIdentifier">Performed action type</param>
        /// <param name="parameters">Additional action data</param>
        void LogPrimaryData(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null);

    }
}
