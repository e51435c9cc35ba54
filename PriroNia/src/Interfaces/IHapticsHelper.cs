/*
 * Contract for triggering haptic feedback of a given Xamarin.Essentials HapticFeedbackType.
 */
using Xamarin.Essentials;

namespace PriroNia.Interfaces
{
    public interface IHapticsHelper
    {
	    void HapticResponse(HapticFeedbackType feedBackType);
    }
}
