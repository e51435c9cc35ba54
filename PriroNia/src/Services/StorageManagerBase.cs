/*
 * Builds a disk space report for one kind of storage demand. It pairs the minimum and low storage
 * thresholds from dynamic settings with the free bytes a platform subclass reports.
 */
using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Services
{
    public abstract class StorageManagerBase : IStorageManager
    {
        private readonly IAppDynamicSettingsService appDynamicSettingsService;

        public abstract long GetRemainingStorageBytes();

        protected StorageManagerBase(IAppDynamicSettingsService appDynamicSettingsService)
        {
            this.appDynamicSettingsService = appDynamicSettingsService;
        }

        public DiskSpaceCheckResult CheckDiskSpace(StorageDemandType storageDemandType)
        {
            // Thresholds are read on every call, so changed settings apply at the next check. No
            // comparison happens here; the raw numbers are passed on.
            return new DiskSpaceCheckResult(storageDemandType,
                appDynamicSettingsService.MinimumStorageBytes,
                appDynamicSettingsService.LowStorageBytes,
                GetRemainingStorageBytes());
        }
    }
}
