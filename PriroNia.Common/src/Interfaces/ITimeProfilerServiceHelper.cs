using PriroNia.Common.Models;
using System;

namespace PriroNia.Common.Interfaces
{
    /// <summary>
    /// Interface used by TimeProfiler information for profiling methods to methods 
    /// that need their time to execute to be displayed in realtime to the console log
    /// </summary>
    public interface ITimeProfilerServiceHelper
    {
        /// <summary>
        /// Decides by type which classes get timed.
        /// </summary>
        bool ShouldBeProfiled(Type type);
    }
}
