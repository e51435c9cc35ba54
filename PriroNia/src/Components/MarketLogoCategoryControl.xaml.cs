/*
 * Declares a Xamarin.Forms view that holds nine bindable values (a busy state, a glyph name, a
 * category list, registration flags, a season, a date range and a timeline switch) for its
 * compiled XAML layout to bind to. Every value follows one pattern. A static BindableProperty is
 * registered with no default, so bools start at false and strings, lists and nullable dates start
 * at null. A CLR property reads through GetValue and writes through an equality-guarded setter.
 * Bindings that target these properties call SetValue directly and skip the CLR setters.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    /// <summary>
    /// Shows a market's logo, its categories and its timeline
    /// </summary>

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketLogoCategoryControl : ContentView
    {
        public static readonly BindableProperty IsParentBusyProperty = BindableProperty.Create(nameof(IsParentBusy), typeof(bool), typeof(MarketLogoCategoryControl));
        public bool IsParentBusy
        {
            get => (bool)GetValue(IsParentBusyProperty);
            set
            {
                // The guard returns before SetValue when the value is unchanged, so repeating an
                // assignment raises no notification. OnPropertyChanged with no argument takes the
                // property name from the calling member.
                if (IsParentBusy == value) return;
                SetValue(IsParentBusyProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty LogoGlyphNameProperty = BindableProperty.Create(nameof(LogoGlyphName), typeof(string), typeof(MarketLogoCategoryControl));
        public string LogoGlyphName
        {
            get => (string)GetValue(LogoGlyphNameProperty);
            set
            {
                // Ordinal comparison treats names that differ only in letter case as different,
                // and treats two nulls as equal.
                if (string.Equals(LogoGlyphName, value, StringComparison.Ordinal)) return;
                SetValue(LogoGlyphNameProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty CategoriesProperty = BindableProperty.Create(nameof(Categories), typeof(IList<string>), typeof(MarketLogoCategoryControl));
        public IList<string> Categories
        {
            get => (IList<string>)GetValue(CategoriesProperty);
            set
            {
                // Equals falls back to the list's own equality, which for List<T> is reference
                // identity. A list changed in place and then assigned again is therefore skipped.
                if (Equals(Categories, value)) return;
                SetValue(CategoriesProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty IsUserRegisteredProperty = BindableProperty.Create(nameof(IsUserRegistered), typeof(bool), typeof(MarketLogoCategoryControl));
        public bool IsUserRegistered
        {
            get => (bool)GetValue(IsUserRegisteredProperty);
            set
            {
                if (IsUserRegistered == value) return;
                SetValue(IsUserRegisteredProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty SeasonProperty = BindableProperty.Create(nameof(Season), typeof(string), typeof(MarketLogoCategoryControl));
        public string Season
        {
            get => (string)GetValue(SeasonProperty);
            set
            {
                if (string.Equals(Season, value, StringComparison.Ordinal)) return;
                SetValue(SeasonProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty FromDateProperty = BindableProperty.Create(nameof(FromDate), typeof(DateTimeOffset?), typeof(MarketLogoCategoryControl));
        public DateTimeOffset? FromDate
        {
            get => (DateTimeOffset?)GetValue(FromDateProperty);
            set
            {
                // DateTimeOffset equality compares the UTC instant. Changing 10:00 +02:00 to 08:00
                // +00:00 counts as no change, so the stored offset stays. Null equals null.
                if (Equals(FromDate, value)) return;
                SetValue(FromDateProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ToDateProperty = BindableProperty.Create(nameof(ToDate), typeof(DateTimeOffset?), typeof(MarketLogoCategoryControl));
        public DateTimeOffset? ToDate
        {
            get => (DateTimeOffset?)GetValue(ToDateProperty);
            set
            {
                if (Equals(ToDate, value)) return;
                SetValue(ToDateProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ShouldShowTimelineProperty = BindableProperty.Create(nameof(ShouldShowTimeline), typeof(bool), typeof(MarketLogoCategoryControl));
        public bool ShouldShowTimeline
        {
            get => (bool)GetValue(ShouldShowTimelineProperty);
            set
            {
                if(ShouldShowTimeline == value) return;
                SetValue(ShouldShowTimelineProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty DoesMarketRequireRegistrationProperty = BindableProperty.Create(nameof(DoesMarketRequireRegistration), typeof(bool), typeof(MarketLogoCategoryControl));
        public bool DoesMarketRequireRegistration
        {
            get => (bool)GetValue(DoesMarketRequireRegistrationProperty);
            set
            {
                if (DoesMarketRequireRegistration == value) return;
                SetValue(DoesMarketRequireRegistrationProperty, value);
                OnPropertyChanged();
            }
        }

        public MarketLogoCategoryControl()
        {
            // InitializeComponent loads the compiled XAML and must run before any named element
            // from it is used.
            InitializeComponent();
        }
    }
}
