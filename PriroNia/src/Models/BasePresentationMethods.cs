/*
 * Shared helpers that route page pushes, popups and alerts through the app state manager's
 * navigation methods, plus the review and tutorial prompts. Each navigation call does nothing
 * while NavCoreMethods is null. ClosePopup is the exception: it works on the popup stack directly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.PageModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace PriroNia.Models
{

    public class BasePresentationMethods
    {
        /// <summary>
        /// Pause before a tutorial popup appears, giving the page time to be left first.
        /// </summary>
        private const int DelayInMsBeforeShowingTutorial = 800;
        public IUserPreferences UserPreferences { get; }
        public IInAppReviewService reviewService { get; }
        public IAppStateManager AppStateManager { get; }


        public BasePresentationMethods(IAppStateManager appStateManager,
                                       IUserPreferences userPreferences,
                                       IInAppReviewService inAppReviewService)
        {
            AppStateManager = appStateManager;
            UserPreferences = userPreferences;
            reviewService = inAppReviewService;
        }

        /// <summary>
        /// Asks the review service whether this prompt type is due. If it is, pushes the review
        /// popup and then records an analytics event, even when navigation wasn't ready and no
        /// popup appeared.
        /// </summary>
        public async Task ShowReviewPrompt(ReviewPromptType reviewPromptType)
        {
            if (reviewService.ShouldPromptForReview(reviewPromptType) == false)
            {
                return;
            }
            await this.PushPopupPageModel<ReviewPopupPageModel>();
            FreshIOC.Container.Resolve<IAnalyticsService>().TrackEvent("appreviewprompt", "prompt type", reviewPromptType.ToString());
        }

        /// <summary>
        /// Pushes the page model.
        /// </summary>
        /// <returns>The page model.</returns>
        /// <param name="data">Data.</param>
        /// <param name="modal">If set to <c>true</c> modal.</param>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            if (AppStateManager.NavCoreMethods != null)
            {
                await AppStateManager.NavCoreMethods.PushPageModel<T>(data, modal, animate);
            }
        }

        /// <summary>
        /// Pushs the popup page model.
        /// </summary>
        /// <returns>The popup page model.</returns>
        /// <param name="data">Data.</param>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public async Task PushPopupPageModel<T>(object data = null, bool animate = true) where T: FreshBasePageModel
        {
            if (AppStateManager.NavCoreMethods != null)
            {
                await AppStateManager.NavCoreMethods.PushPopupPageModel<T>(data, animate);
            }
        }

        /// <summary>
        /// When navigation is unavailable the alert is skipped and the task completes at once.
        /// </summary>
        public async Task DisplayAlert(string title, string message, string cancel)
        {
            if (AppStateManager.NavCoreMethods != null)
            {
                await AppStateManager.NavCoreMethods.DisplayAlert(title, message, cancel);
            }
        }

        /// <summary>
        /// Returns false without showing anything when navigation isn't available, the same result
        /// as the user choosing cancel.
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string  message, string accept, string cancel)
        {
            var result = false;
            if (AppStateManager.NavCoreMethods != null)
            {
                result = await AppStateManager.NavCoreMethods.DisplayAlert(title, message, accept, cancel);
            }

            return result;
        }

        /// <summary>
        /// Pops the popup page model.
        /// </summary>
        /// <returns>The popup page model.</returns>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        public async Task PopPopupPageModel(bool animate = true)
        {
            if (AppStateManager.NavCoreMethods != null)
            {
                await AppStateManager.NavCoreMethods.PopPopupPageModel(animate);
            }
        }

        /// <summary>
        /// Pops only the top popup, without animation, and only if the popup stack is non-empty, so
        /// it can be called when no popup is open.
        /// </summary>
        public async Task ClosePopup()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAsync(false);
            }
        }

        /// <summary>
        /// Closes the page model.
        /// </summary>
        /// <returns>The page model.</returns>
        public async Task ClosePageModel()
        {
            if (AppStateManager.NavCoreMethods != null)
            {
                await AppStateManager.NavCoreMethods.PopPageModel(modal: false, animate: true);
            }
        }

        /// <summary>
        /// Skips tutorials the user has dismissed. Otherwise it waits 800 ms and pushes the
        /// tutorial popup with the tutorial type as its data, unless viewState is HasDisappeared.
        /// </summary>
        public virtual async Task ShowTutorial(TutorialType tutorialType, PageViewState viewState)
        {
            if (UserPreferences.IsTutorialDismissed(tutorialType) == false)
            {
                await Task.Delay(DelayInMsBeforeShowingTutorial);
                if (viewState != PageViewState.HasDisappeared)
                {
                    await PushPopupPageModel<TutorialPopupPageModel>(data: tutorialType);
                }
            }
        }
    }

}
