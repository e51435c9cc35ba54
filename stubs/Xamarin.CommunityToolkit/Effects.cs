// Stand-in for Xamarin.CommunityToolkit's effects (not served here). There are no native renderers, so the
// effects' attached properties just hold their values, and RemoveBorderEffect is a routing effect that resolves
// to no platform effect.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// The attached properties below have no property-changed handler, so setting them adds nothing
    /// to an element's Effects, unlike the toolkit, whose handlers attach the matching routing
    /// effect.
    /// </summary>
    public class RemoveBorderEffect : RoutingEffect
    {
        public RemoveBorderEffect()
            : base("Xamarin.CommunityToolkit." + nameof(RemoveBorderEffect))
        {
        }
    }

    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject bindable) => (CornerRadius)bindable.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject bindable, CornerRadius value) => bindable.SetValue(CornerRadiusProperty, value);
    }

    public static class ShadowEffect
    {
        /// <summary>
        /// Shadow settings are only stored here and no platform effect is added; the toolkit adds
        /// one when they change.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);

        public static readonly BindableProperty OffsetXProperty =
            BindableProperty.CreateAttached("OffsetX", typeof(double), typeof(ShadowEffect), 0.0);

        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0.0);

        public static readonly BindableProperty OpacityProperty =
            BindableProperty.CreateAttached("Opacity", typeof(double), typeof(ShadowEffect), 0.0);

        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), 0.0);

        public static Color GetColor(BindableObject bindable) => (Color)bindable.GetValue(ColorProperty);

        public static void SetColor(BindableObject bindable, Color value) => bindable.SetValue(ColorProperty, value);

        public static double GetOffsetX(BindableObject bindable) => (double)bindable.GetValue(OffsetXProperty);

        public static void SetOffsetX(BindableObject bindable, double value) => bindable.SetValue(OffsetXProperty, value);

        public static double GetOffsetY(BindableObject bindable) => (double)bindable.GetValue(OffsetYProperty);

        public static void SetOffsetY(BindableObject bindable, double value) => bindable.SetValue(OffsetYProperty, value);

        public static double GetOpacity(BindableObject bindable) => (double)bindable.GetValue(OpacityProperty);

        public static void SetOpacity(BindableObject bindable, double value) => bindable.SetValue(OpacityProperty, value);

        public static double GetRadius(BindableObject bindable) => (double)bindable.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject bindable, double value) => bindable.SetValue(RadiusProperty, value);
    }
}
