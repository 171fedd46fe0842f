using System.Collections.Generic;

namespace Lumia.Relive.Xml
{
    /// <summary>
    /// A relive as its XML describes it: scenes played one after the other on a timeline.
    /// </summary>
    public class ReliveSequence
    {
        /// <summary>Whether the timeline plays once or loops.</summary>
        public TimelineType m_timelineType;

        /// <summary>The scenes in playing order; each starts where the one before it ends.</summary>
        public List<Scene> m_scenes = new List<Scene>();
    }
}
