/*
 * View model for the landing screen. Three commands start guest sign-in, account activation or
 * sign-in. Each one checks internet access and free storage, raises the loading flags, calls the
 * auth service with a token that is cancelled when the network drops, and passes the returned user
 * to the app state manager. Failures end in an alert, and the loading flags are cleared in every
 * outcome. While the page is visible, a timer steps a four-screen carousel forward until the user
 * swipes or a sign-in or activation succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Common;
using PriroNia.Common.Constants;
using PriroNia.Common.Events;
using PriroNia.Common.Exceptions;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class LandingPageModel : BasePageModel
    {
        private readonly IAuthService authService;
        /// <summary>
        /// True for the whole of an auth attempt. The view lifecycle handlers copy it into
        /// ShowLoadingScreen so the overlay matches an attempt that is still running.
        /// </summary>
        private bool isSigningIn;
        private bool _showLoadingScreen = false;
        /// <summary>
        /// Carousel index bound to the view. The timer moves it through 0 to NUMSCREENS - 1, which
        /// is 0 to 3.
        /// </summary>
        private int _position;
        private const int NUMSCREENS = 4;
        /// <summary>
        /// The Position value the timer last set. If it differs from Position on a tick, the user
        /// has swiped and the timer ends.
        /// </summary>
        private int lastposition;
        private AsyncCommand signInCommand;
        private AsyncCommand signUpCommand;
        private AsyncCommand anonymousSignInCommand;
        /// <summary>
        /// Ends the carousel timer at its next tick. Successful sign-in and activation set it, and
        /// ViewIsAppearing clears it.
        /// </summary>
        private bool stopTimer;

        public bool IsSigningIn
        {
            get { return isSigningIn; }
            set
            {
                // The equality guard skips PropertyChanged when the value is unchanged, so
                // repeated assignments from the lifecycle handlers cause no extra binding updates.
                if (isSigningIn == value)
                    return;
                isSigningIn = value;
                RaisePropertyChanged(nameof(IsSigningIn));
            }
        }

        public bool ShowLoadingScreen
        {
            get { return _showLoadingScreen; }
            set
            {
                if (_showLoadingScreen == value)
                    return;
                _showLoadingScreen = value;
                RaisePropertyChanged(nameof(ShowLoadingScreen));
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                if (_position == value)
                    return;
                _position = value;
                RaisePropertyChanged(nameof(Position));
            }
        }

        public AsyncCommand SignInCommand
        {
            get => signInCommand;
            set
            {
                if (object.Equals(signInCommand, value))
                    return;
                signInCommand = value;
                RaisePropertyChanged(nameof(SignInCommand));
            }
        }

        public AsyncCommand SignUpCommand
        {
            get => signUpCommand;
            set
            {
                if (object.Equals(signUpCommand, value))
                    return;
                signUpCommand = value;
                RaisePropertyChanged(nameof(SignUpCommand));
            }
        }

        public AsyncCommand AnonymousSignInCommand
        {
            get => anonymousSignInCommand;
            set
            {
                if (object.Equals(anonymousSignInCommand, value))
                    return;
                anonymousSignInCommand = value;
                RaisePropertyChanged(nameof(AnonymousSignInCommand));
            }
        }

        public override string ScreenContext => "landing page";

        public LandingPageModel(IAuthService authService, IAppStateManager appStateManager, ISecureStorage secureStorage, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager)
            : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            this.authService = authService;
            // Each command wraps one of the private async methods and is created only once, here.
            this.SignInCommand = new AsyncCommand(SignInAsync);
            this.SignUpCommand = new AsyncCommand(SignUpAsync);
            this.AnonymousSignInCommand = new AsyncCommand(AnonymousSignInAsync);
            statusBarStyle = StatusBarStyle.Light;
        }

        private async Task AnonymousSignInAsync()
        {
            // Both checks run before any flag is set, so an early return leaves the screen
            // untouched.
            if (!await CheckInternetAccess())
                return;

            if (!await CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType.GuestMode))
                return;

            ShowLoadingScreen = true;
            IsSigningIn = true;
            AnalyticsService.TrackEvent(this.ScreenContext, "continue as guest button pressed");
            try
            {
                // The token source lives only until the end of this try block. The lambda below
                // cancels it if internet access is lost while the auth call is pending.
                using var cts = new CancellationTokenSource();
                EventHandler<NetworkAccessChangedEventArgs> networkAccessChangedEventHandler = (_, e) =>
                {
                    if (!e.IsInternetAccessAvailable)
                        cts.Cancel();
                };
                ConnectivityService.NetworkAccessChanged += networkAccessChangedEventHandler;
                try
                {
                    var user = await authService.SignInAnonymouslyAsync(cts.Token);
                    await AppStateManager.SetCurrentSignedInUserAsync(user);
                }
                finally
                {
                    // The handler is removed in finally, so later network changes cannot call
                    // Cancel on a source that has already been disposed.
                    ConnectivityService.NetworkAccessChanged -= networkAccessChangedEventHandler;
                }

            }
            catch (OperationCancelledException exc)
            {
                await HandleCancelledOperation(exc, "anonymous login");
            }
            catch (Exception ex)
            {
                RecordHandleException(ex);
                // The alert shows the exception message followed by its HResult number in
                // parentheses.
                await CoreMethods.DisplayAlert("Error", $"{ex.Message} ({ex.HResult})", "OK");
            }
            finally
            {
                // Runs after success and after every handled failure, so the overlay and the
                // signing-in state never stay on.
                ShowLoadingScreen = false;
                IsSigningIn = false;
            }
        }

        /// <summary>
        /// Starts a logging interaction named by the exception, attaching its message and the
        /// activity label (such as "sign in"). An alert appears only when the exception's ShowAlert
        /// is true.
        /// </summary>
        private async Task HandleCancelledOperation(OperationCancelledException exc, string activity)
        {
            ExternalLoggingService.StartInteraction(exc.Interaction, new Dictionary<string, object>()
            {
                { "message", exc.Message },
                { "activity", activity }
            });

            if (exc.ShowAlert)
                await CoreMethods.DisplayAlert(exc.AlertTitle, exc.AlertMessage, exc.AlertButtonText);
        }

        private async Task SignUpAsync()
        {
            if (!await CheckInternetAccess())
                return;

            if (!await CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType.ActivateAccount))
                return;

            ShowLoadingScreen = true;
            IsSigningIn = true;
            AnalyticsService.TrackEvent(this.ScreenContext, "activate account button pressed");
            // Unlike guest sign-in, activation also starts a logging interaction when tapped.
            ExternalLoggingService.StartInteraction(ExternalLoggingConstants.SignUpTapped);
            try
            {
                using var cts = new CancellationTokenSource();
                EventHandler<NetworkAccessChangedEventArgs> networkAccessChangedEventHandler = (_, e) =>
                {
                    if (!e.IsInternetAccessAvailable)
                        cts.Cancel();
                };
                ConnectivityService.NetworkAccessChanged += networkAccessChangedEventHandler;
                try
                {
                    var user = await authService.SignUpAsync(cts.Token);
                    await AppStateManager.SetCurrentSignedInUserAsync(user);
                }
                finally
                {
                    ConnectivityService.NetworkAccessChanged -= networkAccessChangedEventHandler;
                }
                // This is reached only if the auth call and the state update both finish without
                // throwing. Guest sign-in never sets this flag.
                this.stopTimer =true;
            }
            catch (OperationCancelledException exc)
            {
                await HandleCancelledOperation(exc, "account activation");
            }
            catch (ArgumentNullException exc)
            {
                await CoreMethods.DisplayAlert("Account activation was unsuccessful", "Please verify that you have confirmed your account.", "ok");
            }
            catch (Exception ex)
            {
                RecordHandleException(ex);
                await CoreMethods.DisplayAlert("Error", $"{ex.Message} ({ex.HResult})", "OK");
            }
            finally
            {
                ShowLoadingScreen = false;
                IsSigningIn = false;
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // Only on iOS does disappearing set the overlay from IsSigningIn. On other platforms
            // the overlay keeps its current value.
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
                ShowLoadingScreen = IsSigningIn;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Restores the overlay if an attempt is still running, then restarts the carousel from
            // the first screen with a fresh timer.
            ShowLoadingScreen = IsSigningIn;
            Position = 0;
            lastposition = 0;
            stopTimer = false;
            // The callback runs every 3.5 s and returning false ends the timer. Untouched,
            // Position goes 0→1→2→3, with lastposition following it, and the tick at 3 stops. If
            // the user swipes from 1 to 2, the next tick sees lastposition 1 ≠ 2 and stops without
            // moving.
            Device.StartTimer(TimeSpan.FromMilliseconds(3500), () =>
            {
                if (this.stopTimer)
                    return false;

                if (this.lastposition != Position)
                    return false;

                if (Position < NUMSCREENS - 1)
                {
                    Position += 1;
                    lastposition = Position;
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// The deep link target is not used. The page runs guest sign-in and reports true whatever
        /// the sign-in result.
        /// </summary>
        protected override async Task<bool?> TryNavigateForwardToDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            await AnonymousSignInAsync();
            return true;
        }

        /// <summary>
        /// Follows the same steps as SignUpAsync, but checks storage for Login and calls the auth
        /// service's sign-in.
        /// </summary>
        private async Task SignInAsync()
        {
            if (!await CheckInternetAccess())
                return;

            if (!await CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType.Login))
                return;

            ShowLoadingScreen = true;
            IsSigningIn = true;
            AnalyticsService.TrackEvent(this.ScreenContext, "sign in button pressed");
            ExternalLoggingService.StartInteraction(ExternalLoggingConstants.SignInTapped);
            try
            {
                using var cts = new CancellationTokenSource();
                EventHandler<NetworkAccessChangedEventArgs> networkAccessChangedEventHandler = (_, e) =>
                {
                    if (!e.IsInternetAccessAvailable)
                        cts.Cancel();
                };
                ConnectivityService.NetworkAccessChanged += networkAccessChangedEventHandler;
                try
                {
                    var user = await authService.SignInAsync(cts.Token);
                    await AppStateManager.SetCurrentSignedInUserAsync(user);
                }
                finally
                {
                    ConnectivityService.NetworkAccessChanged -= networkAccessChangedEventHandler;
                }
                // Set only after the user is stored, so a failed sign-in leaves the carousel
                // running.
                this.stopTimer = true;
            }
            catch (OperationCancelledException exc)
            {
                await HandleCancelledOperation(exc, "sign in");
            }
            catch (ArgumentNullException exc)
            {
                await CoreMethods.DisplayAlert("Sign in was unsuccessful", "Please verify that you have confirmed your account.", "ok");
            }
            catch (Exception ex)
            {
                RecordHandleException(ex);
                await CoreMethods.DisplayAlert("Error", $"{ex.Message} ({ex.HResult})", "OK");
            }
            finally
            {
                ShowLoadingScreen = false;
                IsSigningIn = false;
            }
        }

    }
}
