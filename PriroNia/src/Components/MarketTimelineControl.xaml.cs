/*
 * Holds a market's timeline data (season, from and to dates, whether registration is required,
 * whether the user is registered, whether the parent is busy) as bindable properties on a
 * XAML-compiled view. Each value lives in the BindableProperty store, and each CLR wrapper reads
 * it with GetValue. Each setter writes only when the value actually changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class MarketTimelineControl : ContentView
   {
      /// <summary>
      /// Each property uses TwoWay mode, so a value set on the control also flows back to the bound
      /// source.
      /// </summary>
      public static readonly BindableProperty DoesMarketRequireRegistrationProperty =
         BindableProperty.Create(nameof(DoesMarketRequireRegistration), typeof(bool), typeof(MarketTimelineControl), null, BindingMode.TwoWay);

      public static readonly BindableProperty IsParentBusyProperty =
         BindableProperty.Create(nameof(IsParentBusy), typeof(bool), typeof(MarketTimelineControl), null, BindingMode.TwoWay);

      public static readonly BindableProperty IsUserRegisteredProperty =
         BindableProperty.Create(nameof(IsUserRegistered), typeof(bool), typeof(MarketTimelineControl), null, BindingMode.TwoWay);

      public static readonly BindableProperty SeasonProperty =
         BindableProperty.Create(nameof(Season), typeof(string), typeof(MarketTimelineControl), null, BindingMode.TwoWay);

      public static readonly BindableProperty FromDateProperty =
         BindableProperty.Create(nameof(FromDate), typeof(DateTimeOffset?), typeof(MarketTimelineControl), null, BindingMode.TwoWay);

      public static readonly BindableProperty ToDateProperty =
         BindableProperty.Create(nameof(ToDate), typeof(DateTimeOffset?), typeof(MarketTimelineControl), null, BindingMode.TwoWay);


      public MarketTimelineControl()
      {
         // Builds the visual tree from the compiled XAML.
         InitializeComponent();
      }

      public bool DoesMarketRequireRegistration
      {
         get => (bool)GetValue(DoesMarketRequireRegistrationProperty);
         set
         {
            // Repeated assignments of the same bool return early, so no SetValue runs and no
            // change notification is raised.
            if (value == DoesMarketRequireRegistration)
               return;

            SetValue(DoesMarketRequireRegistrationProperty, value);
            // With no argument, OnPropertyChanged receives the property name through
            // CallerMemberName.
            OnPropertyChanged();
         }
      }

      public bool IsParentBusy
      {
         get => (bool)GetValue(IsParentBusyProperty);
         set
         {
            if (value == IsParentBusy)
               return;

            SetValue(IsParentBusyProperty, value);
            OnPropertyChanged();
         }
      }

      public bool IsUserRegistered
      {
         get => (bool)GetValue(IsUserRegisteredProperty);
         set
         {
            if (value == IsUserRegistered)
               return;

            SetValue(IsUserRegisteredProperty, value);
            OnPropertyChanged();
         }
      }

      public string Season
      {
         get => (string)GetValue(SeasonProperty);
         set
         {
            // Ordinal comparison, so "Spring" and "spring" count as different and trigger a write,
            // while null assigned over null is skipped.
            if (string.Equals(Season, value, StringComparison.Ordinal))
               return;

            SetValue(SeasonProperty, value);
            OnPropertyChanged();
         }
      }

      public DateTimeOffset? FromDate
      {
         get => (DateTimeOffset?)GetValue(FromDateProperty);
         set
         {
            // Values are compared through object.Equals, which compares DateTimeOffset instants.
            // So 10:00+02:00 equals 08:00+00:00, and assigning the second keeps the stored +02:00
            // offset.
            if (DateTimeOffset.Equals(FromDate, value))
               return;

            SetValue(FromDateProperty, value);
            OnPropertyChanged();
         }
      }

      public DateTimeOffset? ToDate
      {
         get => (DateTimeOffset?)GetValue(ToDateProperty);
         set
         {
            // Same instant-based comparison as FromDate, with null equal to null.
            if (DateTimeOffset.Equals(ToDate, value))
               return;

            SetValue(ToDateProperty, value);
            OnPropertyChanged();
         }
      }
   }
}
