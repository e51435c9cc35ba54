/*
 * Holds an app identifier, its Version and a URL; the setters are private, so the constructor
 * fixes all three values.
 */
using System;

namespace PriroNia.Models
{
    public class AppVersion
    {
        public string Identifier { get; private set; }
        public Version Version { get; private set; }
        public string Url { get; private set; }

        public AppVersion(string identifier, Version version, string url)
        {
            Identifier = identifier;
            Version = version;
            Url = url;
        }
    }
}
