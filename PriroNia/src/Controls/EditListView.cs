using Xamarin.Forms;

namespace PriroNia.Controls
{
    /// <summary>
    /// The list MarketPlannerView.xaml shows while the plan is in edit mode. ReadOnly is the colour
    /// the XAML gives it (ColorTertiary).
    /// </summary>
    public class EditListView : CollectionView
    {
        public static readonly BindableProperty ReadOnlyProperty =
            BindableProperty.Create(nameof(ReadOnly), typeof(Color), typeof(EditListView), Color.Default);

        public Color ReadOnly
        {
            get => (Color)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }
    }
}
