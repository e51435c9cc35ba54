using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace PriroNia.Tests
{
    static class TestSetup
    {
        /// <summary>The tests' device keeps its app data in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Init()
        {
            var home = Path.Combine(Path.GetTempPath(), "PriroNia.Tests." + Environment.ProcessId);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Environment.SetEnvironmentVariable("XDG_CACHE_HOME", Path.Combine(home, "cache"));
        }
    }
}
