/*
 * Lists the camera modes; NotSet is zero, so it is the default value.
 */
namespace PriroNia.Events
{
    public enum CameraMode
    {
        NotSet,
        Scan,
        Snap
    }
}
