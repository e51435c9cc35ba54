/*
 * Defines a reusable sort-menu row showing a text, an icon glyph and a check mark, and exposes
 * these with a tap command and its sort-action parameter as bindable properties. The CLR
 * properties wrap GetValue and SetValue and return early when the new value equals the current
 * one. A change to IsSelected runs a static callback that recolors the check mark, left icon and
 * label from application resources.
 */
using System;
using PriroNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPlanSortMenuItem : ContentView
    {
        /// <summary>
        /// These registrations back the CLR properties below; XAML bindings write through SetValue
        /// directly, so the setters' equality checks only guard code that assigns the properties.
        /// </summary>
        public static readonly BindableProperty ItemTextProperty = BindableProperty.Create(nameof(ItemText), typeof(string), typeof(MarketPlanSortMenuItem));
        public static readonly BindableProperty ItemIconGlyphProperty = BindableProperty.Create(nameof(ItemIconGlyph), typeof(string), typeof(MarketPlanSortMenuItem), null);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(MarketPlanSortMenuItem), null, propertyChanged: OnIsSelectedChanged);
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(Command<MarketPlanSortActions>), typeof(MarketPlanSortMenuItem), null);
        public static readonly BindableProperty ItemTappedCommandParameterProperty = BindableProperty.Create(nameof(ItemTappedCommandParameter), typeof(MarketPlanSortActions), typeof(MarketPlanSortMenuItem), null);

        public MarketPlanSortMenuItem()
        {
            // Creates the named elements that OnIsSelectedChanged recolors, so it must run before
            // any IsSelected change reaches that callback.
            InitializeComponent();
        }

        public Command<MarketPlanSortActions> ItemTappedCommand
        {
            get => (Command<MarketPlanSortActions>)GetValue(ItemTappedCommandProperty);
            set
            {
                // This is a reference check unless the command type overrides Equals, so
                // reassigning the same instance is ignored.
                if (Equals(ItemTappedCommand, value))
                {
                    return;
                }

                SetValue(ItemTappedCommandProperty, value);
                OnPropertyChanged(nameof(ItemTappedCommand));
            }
        }

        public MarketPlanSortActions ItemTappedCommandParameter
        {
            get => (MarketPlanSortActions)GetValue(ItemTappedCommandParameterProperty);
            set
            {
                if (ItemTappedCommandParameter == value)
                {
                    return;
                }

                SetValue(ItemTappedCommandParameterProperty, value);
                OnPropertyChanged(nameof(ItemTappedCommandParameter));
            }
        }

        public string ItemText
        {
            get => (string)GetValue(ItemTextProperty);
            set
            {
                // Ordinal comparison treats strings that differ only in case as different, so such
                // a value is stored; two nulls count as equal and are skipped.
                if (string.Equals(ItemText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(ItemTextProperty, value);
                OnPropertyChanged(nameof(ItemText));
            }
        }

        public string ItemIconGlyph
        {
            get => (string)GetValue(ItemIconGlyphProperty);
            set
            {
                if (string.Equals(ItemIconGlyph, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(ItemIconGlyphProperty, value);
                OnPropertyChanged(nameof(ItemIconGlyph));
            }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set
            {
                if (IsSelected == value)
                {
                    return;
                }

                SetValue(IsSelectedProperty, value);
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Runs only when the stored value actually changes, so the colors declared in XAML apply
        /// until the first change of IsSelected.
        /// </summary>
        private static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MarketPlanSortMenuItem control)
            {
                // The property is typed bool, so the new value unboxes directly.
                bool isSelected = (bool)newValue;
                // All three elements share one pair of colors: true gives AppDarkGreen and false
                // gives TextColorDark. Each key must exist in the application's resources and hold
                // a Color for the cast to succeed.
                control.CheckMarkFontImageSource.Color = isSelected
                    ? (Color)Application.Current.Resources["AppDarkGreen"]
                    : (Color)Application.Current.Resources["TextColorDark"];

                control.LeftImageSource.Color = isSelected
                    ? (Color)Application.Current.Resources["AppDarkGreen"]
                    : (Color)Application.Current.Resources["TextColorDark"];

                control.ItemTextLabel.TextColor = isSelected
                    ? (Color)Application.Current.Resources["AppDarkGreen"]
                    : (Color)Application.Current.Resources["TextColorDark"];
            }
        }
    }
}
