/*
 * Backs a developer tools page whose four commands, all built once in the constructor, open the
 * font icon list, close the application, ask the data service to simulate a client reset and zero
 * the in-app review prompt counters. Each command property calls RaisePropertyChanged on
 * assignment, though only the constructor assigns them here.
 */
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class DevelopmentToolsPageModel : BasePageModel
    {
        public DevelopmentToolsPageModel(IAppStateManager appStateManager, IConnectivity connectivityService, IExternalLoggingService externalLoggingService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // Pushes FontIconsPageModel with no init data; that model builds its glyph list in its
            // own constructor.
            ShowAvailableFontIconsCommand = new Command(async () =>
            {
                await this.CoreMethods.PushPageModel<FontIconsPageModel>();
            });

            CrashApplicationCommand = new Command(() =>
            {
                // The event is tracked before the close is attempted.
                analyticsService.TrackEvent(ScreenContext, "crash application tapped");

                try
                {
                    appServices.CloseApplication();
                }
                catch (Exception exc)
                {
                    RecordHandleException(exc);

                    // After logging, a bare throw rethrows the original exception with its stack,
                    // so a failed close still surfaces.
                    throw;
                }
            });

            SimulateClientResetCommand = new Command(() =>
            {
                dataService.SimulateClientReset();
            });

            ResetRequestReviewTrackingCommand = new Command(async () =>
            {
                // Both review prompt counters are set to zero, and a 3000 ms toast then confirms
                // the reset.
                this.UserPreferences.EnjoyingAppCountPerDay = 0;
                this.UserPreferences.ReviewPromptCountPerYear = 0;

                // The toast is shown on Application.Current.MainPage, so a main page must be set
                // when this runs.
                await Application.Current.MainPage.DisplayToastAsync("Tracking logic for requesting reviews reset!", 3000);
            });
        }

        public override string ScreenContext => "development tools page";

        Command crashApplicationCommand;
        public Command CrashApplicationCommand
        {
            get => crashApplicationCommand;
            set
            {
                if (Equals(crashApplicationCommand, value))
                {
                    return;
                }

                crashApplicationCommand = value;

                RaisePropertyChanged();
            }
        }

        Command showAvailableFontIconsCommand;
        public Command ShowAvailableFontIconsCommand
        {
            get => showAvailableFontIconsCommand;
            set
            {
                if (Equals(showAvailableFontIconsCommand, value))
                {
                    return;
                }

                showAvailableFontIconsCommand = value;

                RaisePropertyChanged();
            }
        }

        Command simulateClientResetCommand;
        public Command SimulateClientResetCommand
        {
            get => simulateClientResetCommand;
            set
            {
                if (Equals(simulateClientResetCommand, value))
                {
                    return;
                }

                simulateClientResetCommand = value;

                RaisePropertyChanged();
            }
        }

        Command resetRequestReviewTrackingCommand;
        public Command ResetRequestReviewTrackingCommand
        {
            get => resetRequestReviewTrackingCommand;
            set
            {
                if (Equals(resetRequestReviewTrackingCommand, value))
                {
                    return;
                }

                resetRequestReviewTrackingCommand = value;

                RaisePropertyChanged();
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // The busy flag is set after the base handling once the page disappears; nothing in
            // this class clears it.
            this.IsBusy = true;
        }
    }
}
