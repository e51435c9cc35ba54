using Xamarin.Forms;

namespace PriroNia.Models
{
    /// <summary>
    /// The filter choice MarketPlannerView.xaml writes as &lt;models:MarketPlanFilters LocationState SearchText /&gt;:
    /// XAML looks an element name up with "Extension" first, and MarketPlanFilters itself is the
    /// enum the view model's FilterSelectedCommand takes.
    /// </summary>
    public class MarketPlanFiltersExtension : BindableObject
    {
        public static readonly BindableProperty LocationStateProperty =
            BindableProperty.Create(nameof(LocationState), typeof(string), typeof(MarketPlanFiltersExtension));

        public static readonly BindableProperty SearchTextProperty =
            BindableProperty.Create(nameof(SearchText), typeof(string), typeof(MarketPlanFiltersExtension));

        public string LocationState
        {
            get => (string)GetValue(LocationStateProperty);
            set => SetValue(LocationStateProperty, value);
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }
    }
}
