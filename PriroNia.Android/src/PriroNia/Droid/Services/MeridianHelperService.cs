using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// The indoor-map helper. The venue's location provider (the Meridian device SDK) can't be had
    /// here, so no real position ever arrives: the user counts as on site only with the simulated
    /// location, and only in the venue whose editor token the helper was set up with.
    /// </summary>
    public class MeridianHelperService : IMeridianHelper
    {
        private readonly IAppSettings appSettings;

        // The SDK's set-up is one per process (callers set it up once, BaseMapPresentationModel), whichever page's helper asks.
        private static string editorToken;

        private static bool useSimulatedLocation;

        public MeridianHelperService(IAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public void SetupMeridian(string editorToken, bool useSimulatedLocation = false)
        {
            MeridianHelperService.editorToken = editorToken;
            MeridianHelperService.useSimulatedLocation = useSimulatedLocation;
        }

        public void UpdateMeridian(string editorToken, bool useSimulatedLocation = false)
        {
            // Same as the first setup: the new venue's token replaces the old one.
            SetupMeridian(editorToken, useSimulatedLocation);
        }

        public bool IsOnsite(string shortCode)
        {
            if (!useSimulatedLocation || editorToken == null)
            {
                return false;
            }

            var site = appSettings.GetMeridianSettings(shortCode);
            return site != null && site.MeridianEditorToken == editorToken;
        }
    }
}
