/*
 * A Button that switches between an enabled Style and a disabled variant of it as IsEnabled
 * changes. enabledStyle keeps the last style set from outside, and appliedStyle the last style
 * this class wrote itself, so its own writes are not mistaken for new outside styles. ApplyStyle
 * is called whenever DisabledStyle, Style or IsEnabled changes.
 */
using Xamarin.Forms;

namespace PriroNia.Controls
{
    /// <summary>
    /// Button that lays DisabledStyle over its own Style while it is disabled and drops it again
    /// when it is enabled.
    /// </summary>
    public class DisablingButton : Button
    {
        public static readonly BindableProperty DisabledStyleProperty =
            BindableProperty.Create(nameof(DisabledStyle), typeof(Style), typeof(DisablingButton),
                propertyChanged: (bindable, oldValue, newValue) => ((DisablingButton)bindable).ApplyStyle());

        private Style enabledStyle;
        private Style appliedStyle;

        public Style DisabledStyle
        {
            get => (Style)GetValue(DisabledStyleProperty);
            set => SetValue(DisabledStyleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Assigning Style inside ApplyStyle raises this handler again; because that value
            // equals appliedStyle, this test skips it and enabledStyle is not overwritten by the
            // composed style.
            if (propertyName == StyleProperty.PropertyName && Style != appliedStyle)
            {
                // A style set from outside is the enabled style.
                enabledStyle = Style;
                ApplyStyle();
            }
            else if (propertyName == IsEnabledProperty.PropertyName)
            {
                ApplyStyle();
            }
        }

        private void ApplyStyle()
        {
            var style = enabledStyle;

            if (!IsEnabled && DisabledStyle != null)
            {
                // Each time the button is disabled a new Style is built from enabledStyle with
                // every DisabledStyle setter added on top, so those setters win where both set the
                // same property.
                style = new Style(typeof(Button)) { BasedOn = enabledStyle };
                foreach (var setter in DisabledStyle.Setters)
                    style.Setters.Add(setter);
            }

            // For example, an enabled button whose Style is already enabledStyle stops here, and
            // nothing is assigned.
            if (style == Style)
                return;

            appliedStyle = style;
            Style = style;
        }
    }
}
