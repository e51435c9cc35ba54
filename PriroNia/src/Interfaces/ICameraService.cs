/*
 * Contract for a camera service that is initialized, asks for authorization as an asynchronous
 * bool, and exposes the available and default resolutions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using PriroNia.Models;

namespace PriroNia.Interfaces
{
    public interface ICameraService
    {
        void Initialize();

        Task<bool> Authorize();

        IEnumerable<CameraResolution> AvailableResolutions { get; }

        CameraResolution DefaultResolution { get; }
    }
}
