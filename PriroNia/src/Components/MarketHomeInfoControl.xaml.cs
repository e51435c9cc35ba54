/*
 * Implements a Xamarin.Forms view whose market name, season, date range and category list are
 * bindable properties stored through GetValue/SetValue, each null until set. Each setter compares
 * the new value with the current one and returns early on a match; otherwise it stores the value
 * and raises a change notification named after the property. Bindings that target the bindable
 * properties call SetValue directly, so they bypass these setters.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeInfoControl : ContentView
    {
        public static readonly BindableProperty MarketNameProperty = BindableProperty.Create(nameof(MarketName), typeof(string), typeof(MarketHomeInfoControl));
        public static readonly BindableProperty SeasonProperty = BindableProperty.Create(nameof(Season), typeof(string), typeof(MarketHomeInfoControl));
        public static readonly BindableProperty FromDateProperty = BindableProperty.Create(nameof(FromDate), typeof(DateTimeOffset?), typeof(MarketHomeInfoControl));
        public static readonly BindableProperty ToDateProperty = BindableProperty.Create(nameof(ToDate), typeof(DateTimeOffset?), typeof(MarketHomeInfoControl));
        public static readonly BindableProperty CategoriesProperty = BindableProperty.Create(nameof(Categories), typeof(IList<string>), typeof(MarketHomeInfoControl));

        public MarketHomeInfoControl()
        {
            InitializeComponent();
        }

        public string MarketName
        {
            get => (string)GetValue(MarketNameProperty);

            set
            {
                // string.Equals compares ordinally and treats two nulls as equal, so assigning the
                // same text or null over null does nothing.
                if(string.Equals(MarketName,value))
                {
                    return;
                }

                SetValue(MarketNameProperty, value);
                // With no argument, CallerMemberName supplies "MarketName" as the changed
                // property's name.
                OnPropertyChanged();
            }
        }

        public string Season
        {
            get => (string)GetValue(SeasonProperty);
            set
            {
                if(string.Equals(Season,value))
                {
                    return;
                }

                SetValue(SeasonProperty, value);
                OnPropertyChanged();
            }
        }

        public DateTimeOffset? FromDate
        {
            get => (DateTimeOffset?)GetValue(FromDateProperty);
            set
            {
                // Nullable DateTimeOffset equality compares instants and ignores offsets: 10:00
                // +02:00 equals 08:00 +00:00, so that assignment is skipped and the stored offset
                // stays unchanged.
                if(FromDate.Equals(value))
                {
                    return;
                }
                SetValue(FromDateProperty, value);
                OnPropertyChanged();
            }
        }
        
        public DateTimeOffset? ToDate
        {
            get => (DateTimeOffset?)GetValue(ToDateProperty);
            set
            {
                if(ToDate.Equals(value))
                {
                    return;
                }
                SetValue(ToDateProperty, value);
                OnPropertyChanged();
            }
        }

        public IList<string> Categories
        {
            get => (IList<string>)GetValue(CategoriesProperty);
            set
            {
                // For a List<string>, static Equals falls back to reference equality, so
                // reassigning the same list after changing its items is skipped, while a new list
                // with identical items is stored.
                if(Equals(Categories, value))
                {
                    return;
                }
                SetValue(CategoriesProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
