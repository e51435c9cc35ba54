using PriroNia.Common.Models;
using System;
using System.Runtime.CompilerServices;

namespace PriroNia.Common.Interfaces
{ 


    /// <summary>
    /// Timings are gathered only while the profiler is enabled.
    /// </summary>
    public interface ITimeProfilerService
    {
        /// <summary>
        /// Enable or Disable the TimeProfiler instance
        /// </summary>
        void Enable(bool enable);

        /// <summary>
        /// Start measuring an event for supplied type + method + args
        /// </summary>
        TimeProfileEvent Start(Type type, [CallerMemberName] string methodName = "", params object[] methodArguments);

        /// <summary>
        /// End the measuring of an event 
        /// </summary>
        void Stop(TimeProfileEvent startEvent, string result = null);
    }
}
