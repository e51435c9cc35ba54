namespace PriroNia.Converters
{
    /// <summary>
    /// The inverse bool converter under the name MarketPlannerView.xaml uses ({converters:InvertedBoolConverter}).
    /// </summary>
    public class InvertedBoolConverter : InverseBooleanConverter
    {
    }
}
