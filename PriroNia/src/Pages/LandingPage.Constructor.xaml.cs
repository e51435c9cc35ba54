/*
 * Builds the landing page: resolves its page model and binds it, loads the XAML, then sets the
 * carousel item template, a logo title view and the demo banner text. Any failure after the model
 * is bound is logged and reported through the page model as a login failure.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

using PriroNia.UI.Utils;
using PriroNia.UI.Properties;

using Velviza.ProgressIndicators;
using FreshMvvm;
using PriroNia.UI.ViewModels;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
    {                
        #region Constructors
    	public LandingPage()
        {
            Console.WriteLine("creating LandingPage");

            // Resolved outside the try block, so a failure here reaches the caller, while the
            // catch below can rely on pageModel existing.
            var pageModel = FreshPageModelResolver.ResolvePageModel<LandingPageModel>();
            pageModel.SetPage(this);
            BindingContext = pageModel;

            try
            {
                // Named elements such as Carousel, DemoBanner and DemoBannerText are set by this
                // call, so the steps below must follow it.
                InitializeComponent();

                Carousel.ItemTemplate = CreateCarouselItemTemplate();
                                            
                NavigationPage.SetTitleView(this, new StackLayout() {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { new Image() 
                    { 
                        Source = "prironia_trans_350x120.png",
                        HeightRequest = 25,
                        WidthRequest = 75
                    } }
                });

                // The banner is shown whenever the layout provides it.
                if (DemoBanner != null && DemoBannerText != null)
                {
                    DemoBanner.IsVisible = true;
                    DemoBannerText.Text = "Data is for demonstration purposes only";                 
                }
            }
            catch( Exception exc )
            {
                ExceptionDisplayer.LogError(exc);
                ErrorMessage = String.Empty;
                pageModel.DisplayLoginFailure("An unexpected error occurred attempting to login; please contact your System Administrator.");
            } 
        }
    	#endregion                       
   }
}
