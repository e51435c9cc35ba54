/*
 * Prepares Leadtools for camera work and checks camera permission. Initialize loads the Leadtools
 * assemblies, sets the runtime platform, applies the license from settings and fails if the kernel
 * reports it expired. Authorize checks camera permission and asks for it when it is missing.
 * Subclasses supply the available resolutions, and the first one serves as the default.
 */
using Leadtools;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using PriroNia.Common.Interfaces;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using PriroNia.Models;
using System.Collections.Generic;
using System.Linq;

namespace PriroNia.Services
{
    public abstract class CameraServiceBase : ICameraService
    {
        protected readonly IAppSettings appSettings;

        public abstract IEnumerable<CameraResolution> AvailableResolutions { get; }

        /// <summary>
        /// First() throws InvalidOperationException when a subclass yields no resolutions.
        /// </summary>
        public CameraResolution DefaultResolution => AvailableResolutions.First();

        protected CameraServiceBase(IAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public virtual void Initialize()
        {
            Leadtools.Core.Assembly.Use();
            Leadtools.Svg.Assembly.Use();

            Leadtools.Platform.RuntimePlatform = Device.RuntimePlatform;
            RasterSupport.Initialize(this);

            // The license string from settings is wrapped in a license section and passed as UTF-8
            // bytes with the developer key.
            string licenseSrc = "[License]\nLicense = " + appSettings.LeadLicenseString;

            RasterSupport.SetLicense(Encoding.UTF8.GetBytes(licenseSrc), appSettings.LeadDeveloperKey);

            // Checked after the license is set. An expired kernel makes Initialize throw
            // InvalidLicenseException.
            bool isExpired = RasterSupport.KernelExpired;
            if (isExpired)
            {
                throw new InvalidLicenseException("Lead license was invalid or expired");
            }
        }

        public async Task<bool> Authorize()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

            // Prompts only when permission is not already granted. The result is true only if the
            // final status is Granted.
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }

            return status == PermissionStatus.Granted;
        }
    }
}
