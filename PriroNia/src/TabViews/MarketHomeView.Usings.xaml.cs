using Rg.Plugins.Popup.Services;

using PriroNia.Common.Support;
using PriroNia.Controls;
using PriroNia.DataStorage.Models;
using PriroNia.PopUps;
using PriroNia.ViewModels;
using PriroNia.Views;

using EvsaVia.OblaDor.Realm;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MarketHomeView : LifecycleContentView
  {
  }
}
