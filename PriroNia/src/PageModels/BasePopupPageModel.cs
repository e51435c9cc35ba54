/*
 * Base for popup page models. It provides commands that close the popup, or the modal page that
 * holds it, and then run HandlePageWasPopped to undo BasePageModel's event subscriptions. When
 * Init receives PopupParams with a PopupClosed action, that action is wrapped in
 * OnClosedPopupCommand and runs after the close button has closed the popup.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;

namespace PriroNia.PageModels
{
    public abstract class BasePopupPageModel : BasePageModel
    {
        private Command onClosedPopupCommand;

        private AsyncCommand closeButtonTappedCommand;
        public AsyncCommand CloseButtonTappedCommand
        {
            get => closeButtonTappedCommand;
            set
            {
                if (Equals(closeButtonTappedCommand, value)) return;

                closeButtonTappedCommand = value;
                RaisePropertyChanged(nameof(CloseButtonTappedCommand));
            }
        }

        private AsyncCommand closeModalButtonTappedCommand;
        public AsyncCommand CloseModalButtonTappedCommand
        {
            get => closeModalButtonTappedCommand;
            set
            {
                if (Equals(closeModalButtonTappedCommand, value)) return;

                closeModalButtonTappedCommand = value;
                RaisePropertyChanged(nameof(CloseModalButtonTappedCommand));
            }
        }

        public Command OnClosedPopupCommand
        {
            get => onClosedPopupCommand;
            set
            {
                if (Equals(onClosedPopupCommand, value)) return;

                onClosedPopupCommand = value;
                RaisePropertyChanged(nameof(OnClosedPopupCommand));
            }
        }

        protected BasePopupPageModel(IAppStateManager appStateManager, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // Neither close command has a can-execute check, so neither is gated by IsBusy.
            CloseButtonTappedCommand = new AsyncCommand(OnCloseButtonTappedCommandAsync);
            CloseModalButtonTappedCommand = new AsyncCommand(OnCloseModalButtonTappedCommandAsync);
        }

        /// <summary>
        /// The order matters: the popup is popped first, the caller's closed callback runs next,
        /// and HandlePageWasPopped then removes this model's subscriptions. It is virtual so
        /// subclasses can replace the close behaviour.
        /// </summary>
        protected virtual async Task OnCloseButtonTappedCommandAsync()
        {
            await CoreMethods.PopPopupPageModel(true);
            OnClosedPopupCommand?.Execute(null);
            HandlePageWasPopped(this, EventArgs.Empty);
        }

        /// <summary>
        /// For popups shown as modal pages: pops the modal page rather than the popup stack and
        /// does not run the closed callback.
        /// </summary>
        private async Task OnCloseModalButtonTappedCommandAsync()
        {
            await CoreMethods.PopPageModel(true);
            HandlePageWasPopped(this, EventArgs.Empty);
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Any other init data, or PopupParams without PopupClosed, leaves OnClosedPopupCommand
            // as it was, so closing only pops.
            if (initData is PopupParams popupParams && popupParams.PopupClosed != null)
            {
                OnClosedPopupCommand = new Command(popupParams.PopupClosed);
            }
        }
    }
}
