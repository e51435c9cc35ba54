using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
 public partial class AppFlyoutPage : BaseContentPage
 {
  public AppFlyoutPage()
  {
   InitializeComponent();
  }
  /// <summary>
  /// Runs on every appearance.
  /// </summary>
  protected override void OnAppearing()
  {
   base.OnAppearing();
   // The container is matched two levels up the parent chain; any other nesting leaves
   // swipe-to-open unchanged.
   if (Parent?.Parent is MarketMasterDetailNavigationContainer containerPage)
   {
    containerPage.IsGestureEnabled = false; //Allow user to exit a popup page with swipe gesture, while not allowing a flyout with a swipe gesture.
   }
  }
 }
}
