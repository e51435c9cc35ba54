using System.Collections.Generic;
using Leadtools;
using PriroNia.Common.Interfaces;
using PriroNia.Models;
using PriroNia.Services;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// The camera resolutions offered on Android. Initialize (the Leadtools licence) and Authorize
    /// (the camera permission) are the base's.
    /// </summary>
    public class CameraService : CameraServiceBase
    {
        /// <summary>
        /// 16:9 preview sizes; the first is the default, the size the camera view starts with.
        /// </summary>
        private static readonly CameraResolution[] Resolutions =
        {
            CameraResolution.Default,
            new CameraResolutionCustom(new LeadSize(1280, 720)),
            new CameraResolutionCustom(new LeadSize(1920, 1080)),
        };

        public CameraService(IAppSettings appSettings) : base(appSettings)
        {
        }

        public override IEnumerable<CameraResolution> AvailableResolutions => Resolutions;
    }
}
