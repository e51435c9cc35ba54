using PriroNia.DataStorage.Interfaces;
using Xamarin.Forms;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// In situations where a child needs to update the parent's market plan action, pass this interface implementation down to the child.
    /// </summary>
    public interface IMarketPlanActionParent : IMarketModel
    {
        /// <summary>
        /// Sets all six display values in one call. The colours come in order: helper font,
        /// background, then text. Swapping arguments of the same type still compiles.
        /// </summary>
        void SetPlanActionProperties(string marketPlanStatusText, string marketPlanActionText, string marketPlanStatusHelperFont, Color marketPlanStatusHelperFontColor, Color marketPlanStatusBackgroundColor, Color marketPlanStatusTextColor);
    }
}
