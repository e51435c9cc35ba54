using Xamarin.Forms;

namespace PriroNia.Effects
{
    /// <summary>
    /// Tap feedback in the colour set with the attached FeedbackColor property. The group and
    /// effect name must match the platform-side registration, or the effect is not resolved.
    /// </summary>
    public class VisualFeedbackEffect : RoutingEffect
    {
        public static readonly BindableProperty FeedbackColorProperty =
            BindableProperty.CreateAttached("FeedbackColor", typeof(Color), typeof(VisualFeedbackEffect), Color.Default);

        public VisualFeedbackEffect()
                : base("PriroNiaGroup.VisualFeedbackEffect")
        {
        }

        public static Color GetFeedbackColor(BindableObject view)
        {
            return (Color)view.GetValue(FeedbackColorProperty);
        }

        public static void SetFeedbackColor(BindableObject view, Color value)
        {
            view.SetValue(FeedbackColorProperty, value);
        }
    }
}
