using System.IO;
using PriroNia.Common.Interfaces;
using PriroNia.Services;
using Xamarin.Essentials;

namespace PriroNia.Droid.Services
{
    public class StorageManager : StorageManagerBase
    {
        public StorageManager(IAppDynamicSettingsService appDynamicSettingsService) : base(appDynamicSettingsService)
        {
        }

        /// <summary>
        /// The bytes the app may still use on the drive that holds its data folder.
        /// </summary>
        public override long GetRemainingStorageBytes()
        {
            return new DriveInfo(FileSystem.AppDataDirectory).AvailableFreeSpace;
        }
    }
}
