using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using PriroNia.Constants;
using PriroNia.Controls;
using PriroNia.ViewModels;
using PriroNia.Pages;
using PriroNia.Interfaces;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeView : LifecycleContentView
    {
        #region constants
        private const double HeaderGridHeight = 124;
        private const double SearchBarHeight = 70;
        private const double HeaderImageHeight = 54;
        #endregion constants

        #region fields
        private double lastHeaderY;
        private double lastScrollY;
        private bool isTitleInitialized;
        #endregion fields

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MarketHomeView"/> class.
        /// </summary>
        public MarketHomeView()
        {
            this.InitializeComponent();

            // The scan button fades out while the tutorial popup points at the camera button, and
            // fades back in afterwards.
            MessagingCenter.Subscribe<TutorialPopupPage>(
                this,
                TutorialConstants.TutorialCameraButtonAppearingEvent,
                async (sender) =>
                {
                    await MarketHomeScanSnapButton.FadeTo(0, 250);
                });

            MessagingCenter.Subscribe<TutorialPopupPage>(
                this,
                TutorialConstants.TutorialCameraButtonDisappearingEvent,
                async (sender) =>
                {
                    await MarketHomeScanSnapButton.FadeTo(1, 250);
                });
        }
        #endregion constructor

        #region control event handlers
        /// <summary>
        /// Handles the Scrolled event of the ScrollView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ScrolledEventArgs"/> instance containing the event data.</param>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var stateManager =
                FreshIOC.Container.Resolve<IAppStateManager>();

            // The title is set only once, when the view model has a PageTitle; it starts hidden so
            // scrolling can fade it in.
            if( !isTitleInitialized)
            {
                var model = this.BindingContext as MarketHomeViewModel;
                if( model == null)
                {
                    return;
                }
                if( model.PageTitle != null)
                {
                    stateManager.TabbedViewManager.Title = model.PageTitle;
                    stateManager.TabbedViewManager.TitleOpacity = 0;
                    this.isTitleInitialized = true;
                }
            }

            // Ignore overscroll bounce above the top or below the bottom, which would move the
            // header.
            if (e.ScrollY < 0)
            {
                return;
            }

            var max = this.ScrollingView.ContentSize.Height - this.ScrollingView.Height;
            if (e.ScrollY > max)
            {
                return;
            }

            // Positive when scrolling up, negative when scrolling down; the header moves by the
            // same amount as the content.
            var deltaY = this.lastScrollY - e.ScrollY;
            var searchBarAmount = this.lastHeaderY + deltaY;

            // The header offset stays within [-124, 0]: 0 shows it fully, -124 hides the whole
            // header grid.
            if (searchBarAmount < -HeaderGridHeight)
            {
                searchBarAmount = -HeaderGridHeight;
            }
            else if (searchBarAmount > 0)
            {
                searchBarAmount = 0;
            }

            // When scrolling up past 70, the header snaps to -70 so the search bar stays out of
            // view and only the logo area returns.
            if (deltaY > 0)
            {
                if (searchBarAmount >= -(SearchBarHeight) && Math.Abs(e.ScrollY) > (Math.Abs(SearchBarHeight)))
                {
                    searchBarAmount = -(SearchBarHeight);
                }
            }
            // Title and logo opacity are inverse over the 54-unit logo height, e.g. offset -27
            // gives 0.5 each; values past 54 exceed 1, and the logo's opacity goes below 0.
            stateManager.TabbedViewManager.TitleOpacity =
                Math.Abs(searchBarAmount) / HeaderImageHeight;
            this.HeaderMarketLogo.Opacity =
                1 - (Math.Abs(searchBarAmount) / HeaderImageHeight);

            this.HeaderGrid.TranslateTo(this.HeaderGrid.TranslationX, searchBarAmount, 1);
            this.lastHeaderY = searchBarAmount;
            this.lastScrollY = e.ScrollY;
        }
        #endregion control event handlers
    }
}
