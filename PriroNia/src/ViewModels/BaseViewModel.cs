/*
 * Common base for the app's view models. It holds the injected services, raises property change
 * notifications, and forwards navigation, popups, alerts, tutorials and review prompts to one
 * BasePresentationMethods helper. The page lifecycle runs through ViewIsAppearing and
 * ViewIsDisappearing, which move ViewState between first appearance, reappearance and
 * disappearance, and which subscribe and unsubscribe this instance on the static page-visibility
 * event of BasePageModel. IsBusy acts as a navigation guard: ShouldAllowNavigation claims it and
 * disappearing sets it, while appearing, a disappearing visibility change and
 * BaseMarketViewModel.Init release it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Events;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Base oresentation methods helper helps all pages and modal page behaviors equally and uniformly
        /// </summary>
        readonly BasePresentationMethods basePresentationMethods;
        #endregion

        #region Constructors
        protected BaseViewModel(IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IAnalyticsService analyticsService,
            IDataService dataService,
            IExternalLoggingService externalLoggingService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService)
        {
            AppStateManager = appStateManager;
            ConnectivityService = connectivityService;
            AnalyticsService = analyticsService;
            DataService = dataService;
            ExternalLoggingService = externalLoggingService;
            UserPreferences = userPreferences;
            ReviewService = reviewService;
            // Read once at construction; this class does not refresh it if the sign-in state
            // changes later.
            IsUserSignedInAsGuest = dataService.IsUserSignedInAsGuest();
            // The command has no canExecute, so help stays available while IsBusy is set.
            GetHelpCommand = new AsyncCommand(OnGetHelpClickedAsync);

            // All navigation and alert helpers below go through this one instance.
            basePresentationMethods = new BasePresentationMethods(AppStateManager, UserPreferences, reviewService);
        }
        #endregion
        protected async Task ShowReviewPrompt(ReviewPromptType reviewPromptType)
        {
            await basePresentationMethods.ShowReviewPrompt(reviewPromptType);
        }

        #region Properties

        #region Readonly Properties
        public abstract string ScreenContext { get; }
        public IAppStateManager AppStateManager { get; }
        public IConnectivity ConnectivityService { get; }

        public IAnalyticsService AnalyticsService { get; }

        public IDataService DataService { get; }

        public IExternalLoggingService ExternalLoggingService { get; }

        public IUserPreferences UserPreferences { get; }

        public IInAppReviewService ReviewService { get; }

        /// <summary>
        /// Runtime type of the concrete subclass, not BaseViewModel.
        /// </summary>
        public Type ModelType => GetType();
        #endregion

        bool isBusy;
        bool isUserSignedInAsGuest;
        AsyncCommand getHelpCommand;

        PageViewState viewState;
        /// <summary>
        /// Only the lifecycle methods below change it, through the private setter.
        /// </summary>
        protected PageViewState ViewState
        {
            get => viewState;
            private set
            {
                if (viewState == value) return;

                viewState = value;
                RaisePropertyChanged();
            }
        }

        #region Changeable Properties

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value) return;
                isBusy = value;
                RaisePropertyChanged();
            }
        }

        public bool IsUserSignedInAsGuest
        {
            get => isUserSignedInAsGuest;
            set
            {
                if (isUserSignedInAsGuest == value) return;
                isUserSignedInAsGuest = value;
                RaisePropertyChanged();
            }
        }

        public AsyncCommand GetHelpCommand
        {
            get => getHelpCommand;
            set
            {
                if (Equals(getHelpCommand, value)) return;
                getHelpCommand = value;
                RaisePropertyChanged();
            }
        }

        protected async Task OnGetHelpClickedAsync()
        {
            // Opens in the external browser; the analytics event is sent only after the open call
            // returns.
            await Browser.OpenAsync("https://help.vendor.example/hc/en-us/categories/16129451971611--Market-App", BrowserLaunchMode.External);
            AnalyticsService.TrackEvent(ScreenContext, "navigated to help & support from markets page");
        }


        #endregion
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Methods
        public virtual void Init(object initData) { }

        public virtual void ViewIsAppearing()
        {
            // Releases the navigation guard so commands can run on the visible page.
            IsBusy = false;

            // WillAppear marks the first showing and HasDisappeared a return to the page. After
            // either, the state becomes HasAppeared, so a repeat call without disappearing runs
            // neither hook.
            if (ViewState == PageViewState.WillAppear)
            {
                ViewIsFirstAppearing();
            }
            else if (ViewState == PageViewState.HasDisappeared)
            {
                ViewIsReappearing();
            }
            ViewState = PageViewState.HasAppeared;

            // Task.Yield's awaiter posts the callback to the current synchronization context, so
            // ViewHasAppeared runs after this method returns instead of inline.
            Task.Yield().GetAwaiter().OnCompleted(() => ViewHasAppeared());

            // Subscribes to a static event. The matching unsubscribe in ViewIsDisappearing keeps
            // the static event from holding onto this view model after the page goes away.
            BasePageModel.PageVisibilityChanging += PageModel_PageVisibilityChanging;
        }

        void PageModel_PageVisibilityChanging(object sender, PageVisibilityChangingEventArgs args)
        {
            PageModelVisibilityChanging(args.PageModelType, args.VisibilityState);
        }

        /// <summary>
        /// Subclasses can override this behavior if they need to handle events related to a previous pages appearing or disappearing
        /// </summary>
        /// <param name="pageModelType"></param>
        /// <param name="visibilityChangingState"></param>
        protected virtual void PageModelVisibilityChanging(Type pageModelType, PageVisibilityChangingState visibilityChangingState)
        {

            // Only a Disappearing change releases the busy guard; other states leave it untouched.
            if (visibilityChangingState == PageVisibilityChangingState.Disappearing
               )
                IsBusy = false;

        }

        public void NavigateToTab(TabbedViewIndices tabIndex)
        {
            // Does nothing when no tabbed view manager is available.
            if (AppStateManager.TabbedViewManager != null)
            {
                AppStateManager.TabbedViewManager.SetSelectedTabIndex(tabIndex);
            }
        }

        /// <summary>
        /// View has completely appeared animation has finished
        /// </summary>
        protected virtual void ViewHasAppeared() { }

        public virtual void ViewIsDisappearing()
        {
            // Setting IsBusy while the page is hidden makes ShouldAllowNavigation refuse until the
            // page appears again.
            IsBusy = true;
            ViewState = PageViewState.HasDisappeared;
            BasePageModel.PageVisibilityChanging -= PageModel_PageVisibilityChanging;
        }
        protected virtual void ViewIsFirstAppearing() { }

        protected virtual async Task ShowTutorial(TutorialType tutorialType)
        {
            // The current ViewState is passed along with the tutorial type.
            await basePresentationMethods.ShowTutorial(tutorialType, ViewState);
        }

        protected virtual void ViewIsReappearing() { }

        protected virtual void RecordHandleException(Exception ex)
        {
            // Records the exception with no extra properties.
            ExternalLoggingService.RecordHandledException(ex, null);
        }
        #endregion Public Methods

        #region Private/Protected Methods
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Navigation Helpers

        /// <summary>
        /// Push a new page model.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="modal"></param>
        /// <returns></returns>
        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true)
            where T : FreshMvvm.FreshBasePageModel
        {
            // Forwards to the shared presentation helper; T must be a FreshMvvm page model.
            await basePresentationMethods.PushPageModel<T>(data, modal, animate);
        }

        public async Task PushPopupPageModel<T>(object data = null, bool animate = true)
            where T : FreshMvvm.FreshBasePageModel
        {
            await basePresentationMethods.PushPopupPageModel<T>(data, animate);
        }


        /// <summary>
        /// Display alert</summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        public async Task DisplayAlert(string title, string message, string cancel)
        {
            await basePresentationMethods.DisplayAlert(title, message, cancel);
        }

        /// <summary>
        /// Navigating Popups can be foobar and can lead to blank pages
        /// If you are having trouble with this sequence of events you might have better luck setting 
        /// these up in the view models Init function. Push the popup page model there instead of doing it in
        /// request navigation. Do not forget to set the isVisible property to false in the XAML.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await basePresentationMethods.DisplayAlert(title, message, accept, cancel);
        }

        public async Task PopPopupPageModel(bool animate = true)
        {
            await basePresentationMethods.PopPopupPageModel(animate);
        }

        public async Task ClosePopup()
        {
            await basePresentationMethods.ClosePopup();
        }
        #endregion

        #region Protected/Private helper functions

        /// <summary>
        /// Test-and-set on IsBusy. When IsBusy is false, bZero is true, IsBusy becomes true and the
        /// call returns true; the next call returns false. The parameter is ignored and only fits
        /// the canExecute signature. This method never clears IsBusy itself.
        /// </summary>
        protected bool ShouldAllowNavigation(object _ = null)
        {
            var bZero = !IsBusy;

            if (bZero)
                IsBusy = true;

            return bZero;
        }


        #endregion

    }
}
