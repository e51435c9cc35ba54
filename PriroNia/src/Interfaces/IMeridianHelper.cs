namespace PriroNia.Interfaces
{
    /// <summary>
    /// SetupMeridian starts location updates and UpdateMeridian supplies later editor tokens.
    /// IsOnsite depends on the location received after setup. useSimulatedLocation defaults to
    /// false. IAppStateManager.SimulateUserLocation is nullable, so decide how null maps before
    /// passing it.
    /// </summary>
    public interface IMeridianHelper
    {
        /// <summary>
        /// This method is used to set up Meridian so we can get updated location information.
        /// After getting the Meridian editor token from AWS and GET /api/my/locationdetails from Portal Core,
        /// the app should invoke this method.
        /// </summary>
        /// <param name="editorToken">This is the meridian editor token provided by Portal Core GET locationdetails.</param>
        /// <param name="useSimulatedLocation">Whether or not Meridian should start with a simulated location update</param>
        void SetupMeridian(string editorToken, bool useSimulatedLocation = false);

        /// <summary>
        /// This method is used to update Meridian with a new editor token and optionally
        /// a new simulated location.
        /// </summary>
        /// <param name="editorToken">This is a new meridian editor token provided by Portal Core GET locationdetails.</param>
        /// <param name="useSimulatedLocation">Whether or not Meridian should start with a simulated location update</param>
        void UpdateMeridian(string editorToken, bool useSimulatedLocation = false);

        /// <summary>
        /// Checks whether the user is within a given venue by checking the provided shortcode against the user's location
        /// within the venue.
        /// </summary>
        /// <param name="shortCode"></param>
        /// <returns>true if the user is in the venue, false if the user is not</returns>
        bool IsOnsite(string shortCode);
    }
}
