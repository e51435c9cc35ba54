// Stand-in for Sharpnado.Shades (Sharpnado's shadows package, not served here): Shadows is a plain ContentView
// holding its CornerRadius; there is no native renderer, so no shadow is drawn.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Shades")]

namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable)
        {
        }
    }

    public class Shadows : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Shadows), 0);

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
