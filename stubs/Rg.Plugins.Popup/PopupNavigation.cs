// Stand-in for Rg.Plugins.Popup's popup stack (PopupNavigation, IPopupNavigation, RGPopupStackInvalidException) and
// its Android entry points (Popup.Init, Popup.SendBackPressed, taking object/Action so no Android types are needed):
// the Rg.Plugins.Popup package is not served here. A popup is shown by pushing it as a modal page on
// Application.Current.MainPage.Navigation, so it is the top page the platform shows; PopupStack lists the popups
// shown, oldest first. A popup gets OnAppearing, then OnAppearingAnimationBegin and End, when pushed, and
// OnDisappearing when popped (Forms sends each once, so a platform that sends them as well causes no second call).
// The calls run on the Forms main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Exceptions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Exceptions
{
    public class RGPopupStackInvalidException : Exception
    {
        public RGPopupStackInvalidException(string message) : base(message) { }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        private static readonly PopupStackNavigation instance = new PopupStackNavigation();

        public static IPopupNavigation Instance => instance;

        internal static Task Remove(PopupPage page, bool animate) => instance.RemoveAsync(page, animate);

        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private const string EmptyStackMessage = "No Page in PopupStack";

            private readonly List<PopupPage> popups = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (popups)
                        return popups.ToList();
                }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                    throw new ArgumentNullException(nameof(page));
                lock (popups)
                {
                    if (popups.Contains(page))
                        throw new RGPopupStackInvalidException("The page has been pushed already. Pop or remove the page before pushing it again.");
                    popups.Add(page);
                }
                return OnMainThread(async () =>
                {
                    try
                    {
                        await AppNavigation().PushModalAsync(page, animate);
                    }
                    catch
                    {
                        lock (popups)
                            popups.Remove(page);
                        throw;
                    }
                    ((IPageController)page).SendAppearing();
                    page.SendAppearingAnimation();
                });
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage top;
                lock (popups)
                    top = popups.LastOrDefault() ?? throw new RGPopupStackInvalidException(EmptyStackMessage);
                return RemoveAsync(top, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                List<PopupPage> shown;
                lock (popups)
                {
                    if (popups.Count == 0)
                        throw new RGPopupStackInvalidException(EmptyStackMessage);
                    shown = popups.ToList();
                }
                shown.Reverse();
                foreach (var page in shown)
                    await RemoveAsync(page, animate);
            }

            /// <summary>
            /// Takes the popup off the stack at once (so a second close finds it gone), then off the screen: popped if
            /// it is the top modal page; if modal pages were pushed over it, they are taken off and put back.
            /// </summary>
            internal Task RemoveAsync(PopupPage page, bool animate)
            {
                lock (popups)
                {
                    if (!popups.Remove(page))
                        return Task.CompletedTask;
                }
                return OnMainThread(async () =>
                {
                    var navigation = Application.Current?.MainPage?.Navigation;
                    var modals = navigation?.ModalStack.ToList() ?? new List<Page>();
                    var index = modals.IndexOf(page);
                    if (index >= 0)
                    {
                        var above = modals.Skip(index + 1).ToList();
                        foreach (var _ in above)
                            await navigation.PopModalAsync(false);
                        await navigation.PopModalAsync(animate && above.Count == 0);
                        foreach (var modal in above)
                            await navigation.PushModalAsync(modal, false);
                    }
                    ((IPageController)page).SendDisappearing();
                });
            }

            private static INavigation AppNavigation() =>
                Application.Current?.MainPage?.Navigation
                ?? throw new InvalidOperationException("A popup needs Application.Current.MainPage to be shown over.");

            private static Task OnMainThread(Func<Task> action) =>
                Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(action) : action();
        }
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>The Android entry points MainActivity calls.</summary>
    public static class Popup
    {
        /// <summary>Called from MainActivity.OnCreate with the activity; popups need nothing more from it here.</summary>
        public static void Init(object context)
        {
        }

        /// <summary>
        /// The device back button: with a popup shown, the top popup gets it (OnBackButtonPressed) and is closed
        /// unless it keeps it, and true is returned; with none, backPressedHandler runs and false is returned.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                Close(top);
            return true;
        }

        private static async void Close(PopupPage page)
        {
            // async void: a failure surfaces on the main loop, as it would from the device's back press.
            await PopupNavigation.Remove(page, true);
        }
    }
}
