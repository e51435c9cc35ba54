using PriroNia.Controls;
using PriroNia.DataStorage.Models;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using YumCheckBox;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPlannerView : LifecycleContentView
    {
        private DataTemplate CreateScheduleGroupHeaderTemplate()
        {
            // The factory runs once per group header, so each group gets its own layout and
            // trigger, and the bindings resolve against that group's object.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    HeightRequest = 32,
                    Orientation = StackOrientation.Horizontal
                };

                // If the key is missing or not a Color, the header keeps its default background.
                if (TryFindResource("AppDarkGreen", out var headerColor) && headerColor is Color color)
                {
                    header.BackgroundColor = color;
                }

                // This only matches when ScheduledDate equals the exact string "Unscheduled". Any
                // other date text keeps the green fill.
                var unscheduledTrigger = new DataTrigger(typeof(StackLayout))
                {
                    Binding = new Binding(nameof(GroupedScheduledMarketPlan.ScheduledDate)),
                    Value = "Unscheduled"
                };
                unscheduledTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.FromHex("#FF161616")
                });
                header.Triggers.Add(unscheduledTrigger);

                var dateLabel = new Label
                {
                    Padding = new Thickness(13, 0, 0, 0),
                    FontFamily = "AndmoreBold",
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                dateLabel.SetBinding(Label.TextProperty, nameof(GroupedScheduledMarketPlan.ScheduledDate));
                header.Children.Add(dateLabel);

                var countLabel = new Label
                {
                    Padding = new Thickness(0, 0, 17, 0),
                    FontFamily = "AndmoreBold",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // "{0:D}" needs an integral Count, so a count of 5 shows "5 Exhibitors".
                countLabel.SetBinding(Label.TextProperty, "Count", stringFormat: "{0:D} Exhibitors");
                header.Children.Add(countLabel);

                return header;
            });
        }

        /// <summary>
        /// Resources on this view are checked before application resources, so a view-level key
        /// overrides an app-wide one with the same name.
        /// </summary>
        private bool TryFindResource(string key, out object value)
        {
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return true;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return true;
            }

            value = null;
            return false;
        }
    }
}
