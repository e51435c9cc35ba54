/*
 * Reports free device storage against two byte thresholds for one storage operation. The two flags
 * and the difference are computed from the stored values on each read, so they always match the
 * constructor arguments.
 */
namespace PriroNia.Models
{
    public class DiskSpaceCheckResult
    {
        public StorageDemandType Operation { get; private set; }

        public bool IsDiskSpaceLow => ActualDiskSpaceOnDeviceBytes < LowStorageBytesThreshold;
        public bool IsDiskSpaceInsufficient => ActualDiskSpaceOnDeviceBytes < MinimumStorageBytesThreshold;

        public long MinimumStorageBytesThreshold { get; private set; }
        public long LowStorageBytesThreshold { get; private set; }
        public long ActualDiskSpaceOnDeviceBytes { get; private set; }
        /// <summary>
        /// A positive value is the number of bytes still needed to reach the minimum. For a minimum
        /// of 100, a low threshold of 500 and an actual 300, this gives -200, with IsDiskSpaceLow
        /// true and IsDiskSpaceInsufficient false.
        /// </summary>
        public long SufficientLevelDifferenceBytes => MinimumStorageBytesThreshold - ActualDiskSpaceOnDeviceBytes;

        public DiskSpaceCheckResult(StorageDemandType storageDemandType, long minimumStorageBytesThreshold, long lowStorageBytesThreshold, long actualDiskSpaceOnDeviceBytes)
        {
            Operation = storageDemandType;
            MinimumStorageBytesThreshold = minimumStorageBytesThreshold;
            LowStorageBytesThreshold = lowStorageBytesThreshold;
            ActualDiskSpaceOnDeviceBytes = actualDiskSpaceOnDeviceBytes;
        }

        public override string ToString()
        {
            return string.Format("{0}: [Operation:{1} IsDiskSpaceLow:{2} IsDiskSpaceInsufficient:{3} MinimumStorageBytesThreshold:{4} LowStorageBytesThreshold:{5} ActualDiskSpaceOnDeviceBytes:{6}]",
                GetType().Name, Operation, IsDiskSpaceLow, IsDiskSpaceInsufficient, MinimumStorageBytesThreshold, LowStorageBytesThreshold, ActualDiskSpaceOnDeviceBytes);
        }
    }
}
