using System;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Thrown to unwind a processing run that was stopped before completing.
    /// </summary>
    class FiltersPipelineAborted : Exception
    {
        public FiltersPipelineAborted()
            : base("Filters pipeline is aborted")
        {
        }
    }
}
