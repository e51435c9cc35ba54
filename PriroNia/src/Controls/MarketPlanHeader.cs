using Xamarin.Forms;

namespace PriroNia.Controls
{
    /// <summary>
    /// The header row MarketPlannerView.xaml puts above a plan item that heads the list.
    /// </summary>
    public class MarketPlanHeader : ContentView
    {
    }
}
