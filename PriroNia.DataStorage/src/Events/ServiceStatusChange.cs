namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Enumeration of possible service status changes
    /// </summary>
    public enum ServiceStatusChange
    {
        /// <summary>
        /// Marks whether a service was created or destroyed.
        /// </summary>
        Created,
        Destroyed
    }
}
