/*
 * Declares a disk space check for each demand type and a query for the remaining bytes.
 */
namespace PriroNia.Interfaces
{
	using PriroNia.Models;

	public interface IStorageManager
	{
		DiskSpaceCheckResult CheckDiskSpace(StorageDemandType storageDemandType);

		long GetRemainingStorageBytes();
	}
}
