using PriroNia.Extensions;
using PriroNia.Models.MarketsPageItems;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    public partial class MarketControl : ContentView
    {
        /// <summary>
        /// The page supplies these flags. OneWay means the card only reads them and never writes a
        /// change back to the page's view model.
        /// </summary>
        public static readonly BindableProperty IsUserGuestProperty = BindableProperty.Create("IsUserGuest", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty DoesMarketRequireRegistrationProperty = BindableProperty.Create("DoesMarketRequireRegistration", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty IsUserRegisteredProperty = BindableProperty.Create("IsUserRegistered", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty IsParentBusyProperty = BindableProperty.Create("IsParentBusy", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);

        /// <summary>
        /// The page supplies these commands, so the card keeps no login or registration logic of
        /// its own.
        /// </summary>
        public static readonly BindableProperty LogInTappedCommandProperty = BindableProperty.Create("LogInTappedCommand", typeof(ICommand), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty RegistrationSectionTappedCommandProperty = BindableProperty.Create("RegistrationSectionTappedCommand", typeof(ICommand), typeof(MarketControl), null, BindingMode.OneWay, null);
        /// <summary>
        /// Typed as BuyerMarketItem, so the bound value must be that type for the property to
        /// accept it.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(BuyerMarketItem), typeof(MarketControl), null, BindingMode.OneWay, null);
    }
}
