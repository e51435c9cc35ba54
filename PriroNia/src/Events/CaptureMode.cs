/*
 * Lists the capture modes; Photo is zero, the enum's default value.
 */
namespace PriroNia.Events
{
    public enum CaptureMode
    {
        Photo,
        Barcode,
        Video
    }
}
