/*
 * A Button with an extra bindable property, TextFontFamily, whose every change is copied into the
 * button's own FontFamily.
 */
using Xamarin.Forms;

namespace PriroNia.Controls
{
    /// <summary>
    /// Button whose text font is set through TextFontFamily (MarketPlannerView.xaml).
    /// </summary>
    public class AppButton : Button
    {
        public static readonly BindableProperty TextFontFamilyProperty =
            BindableProperty.Create(nameof(TextFontFamily), typeof(string), typeof(AppButton),
                propertyChanged: (bindable, oldValue, newValue) => ((AppButton)bindable).FontFamily = (string)newValue);

        public string TextFontFamily
        {
            get => (string)GetValue(TextFontFamilyProperty);
            set => SetValue(TextFontFamilyProperty, value);
        }
    }
}
