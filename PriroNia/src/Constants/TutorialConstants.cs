/*
 * Holds fade durations in milliseconds for the tutorial and the camera button, and the names of
 * the events for the camera button appearing and disappearing.
 */
namespace PriroNia.Constants
{
    public static class TutorialConstants
    {

        public const int TutorialFadeTimeInMs      = 250;
        public const int CameraButtonFadeTimeInMs  = 250;

        /// <summary>
        /// Get-only auto-properties rather than constants, so each is read at run time and cannot
        /// be reassigned.
        /// </summary>
        public static string TutorialCameraButtonAppearingEvent     { get; } = "TutorialCameraButtonAppearing";
        public static string TutorialCameraButtonDisappearingEvent  { get; } = "TutorialCameraButtonDisappearing";
    }
}
