using System.Collections.Generic;

using Lumia.CreativeStudio.Model.Contracts;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Null implementation of INac. Every call does nothing, so callers can log without checking
    /// whether analytics is enabled.
    /// </summary>
    public class EmptyNac : INac
    {
        public void Start()
        {
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        public void Stop()
        {
        }

        public void LogUserActivity(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
        }

        public void LogPrimaryData(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
        }

        /// <summary>
        /// Ignores its arguments, so a null context is accepted here, whereas Nac would dereference
        /// it.
        /// </summary>
        public void LogSaveActionToNac(string description, string mode, IEditingContext contex)
        {            
        }
    }
}
