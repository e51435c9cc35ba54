using Xamarin.Forms;

namespace PriroNia.Controls
{
    /// <summary>
    /// The first-time view MarketPlannerView.xaml shows while the plan has no items.
    /// </summary>
    public class FTUE : ContentView
    {
    }
}
