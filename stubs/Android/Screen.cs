// Stand-in for the phone's screen: nothing is drawn; each page the app shows is printed as "[screen] PageName"
// and each alert, action sheet or prompt (which Forms sends through MessagingCenter) as "[alert] ...". Dialogs
// are answered as a user would: cancel, unless a try or test queued another answer with QueueAnswer.
// The shown page is the leaf of the top modal page (or MainPage) through NavigationPage, TabbedPage and
// FlyoutPage/MasterDetailPage containers; pages that become shown get Appearing, those hidden Disappearing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    /// <summary>One alert, action sheet or prompt the app showed, and the answer given.</summary>
    public sealed class Dialog
    {
        public string Kind { get; internal set; } // "alert", "actionsheet" or "prompt"
        public Page Page { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public IReadOnlyList<string> Buttons { get; internal set; }
        /// <summary>The button tapped (or, for a prompt, the text entered); null when dismissed without one.</summary>
        public string Answer { get; internal set; }

        public override string ToString() =>
            $"{Title}{(string.IsNullOrEmpty(Message) ? "" : ": " + Message)} [{string.Join(" | ", Buttons)}] -> {Answer ?? "(dismissed)"}";
    }

    public static class Screen
    {
        static readonly object gate = new object();
        static readonly Queue<string> answers = new Queue<string>();
        static readonly List<Page> shown = new List<Page>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly object subscriber = new object();
        static List<Page> chain = new List<Page>();
        static Application app;
        static bool subscribed;

        /// <summary>The page shown now (the innermost page of the top container), or null.</summary>
        public static Page CurrentPage { get; private set; }

        /// <summary>The pages from the top modal page (or MainPage) down to CurrentPage.</summary>
        public static IReadOnlyList<Page> ShownChain { get { lock (gate) return chain.ToArray(); } }

        /// <summary>Every page shown since the application was loaded, in order.</summary>
        public static IReadOnlyList<Page> History { get { lock (gate) return shown.ToArray(); } }

        /// <summary>Every dialog shown since the application was loaded, in order.</summary>
        public static IReadOnlyList<Dialog> Dialogs { get { lock (gate) return dialogs.ToArray(); } }

        public static event Action<Page> PageShown;

        public static event Action<Dialog> DialogShown;

        /// <summary>
        /// The answer to the next dialog: a button's text for an alert or action sheet, the text to enter for a
        /// prompt (its cancel button's text cancels it). Answers are used in the order queued.
        /// </summary>
        public static void QueueAnswer(string buttonOrText)
        {
            lock (gate) answers.Enqueue(buttonOrText);
        }

        /// <summary>Forgets the history, the dialogs seen and any queued answers.</summary>
        public static void Clear()
        {
            lock (gate)
            {
                answers.Clear();
                shown.Clear();
                dialogs.Clear();
            }
        }

        /// <summary>Shows the application on the screen; the history and dialogs start anew, queued answers stay (FormsAppCompatActivity.LoadApplication does this).</summary>
        public static void Attach(Application application)
        {
            if (app != null)
            {
                app.PropertyChanged -= OnChanged;
                app.ModalPushed -= OnModal;
                app.ModalPopped -= OnModal;
            }
            app = application;
            lock (gate)
            {
                shown.Clear();
                dialogs.Clear();
            }
            app.PropertyChanged += OnChanged;
            app.ModalPushed += OnModal;
            app.ModalPopped += OnModal;
            if (!subscribed)
            {
                subscribed = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, OnAlert);
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, OnActionSheet);
                MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, OnPrompt);
            }
            Refresh();
        }

        /// <summary>
        /// The device's back button: a modal page that doesn't handle it is popped, otherwise the main page handles
        /// it (a NavigationPage pops). Returns false when nothing handled it (Android then closes the activity).
        /// </summary>
        internal static bool SendBackPressed()
        {
            if (app == null)
                return false;
            var modal = app.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    app.NavigationProxy.PopModalAsync();
                return true;
            }
            return app.MainPage?.SendBackButtonPressed() ?? false;
        }

        /// <summary>Presses the device's back button, on the main thread: through the activity when there is one.</summary>
        public static void PressBack() => HeadlessPlatform.Run(() =>
        {
            var activity = Platform.Android.FormsAppCompatActivity.Current;
            if (activity != null && !activity.IsFinishing)
                activity.OnBackPressed();
            else
                SendBackPressed();
        });

        static void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) || e.PropertyName == nameof(NavigationPage.CurrentPage)
                || e.PropertyName == nameof(FlyoutPage.Detail))
                Refresh();
        }

        static void OnModal(object sender, EventArgs e) => Refresh();

        static Page Inner(Page page) =>
            page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;

        static void Refresh()
        {
            if (app == null)
                return;
            var now = new List<Page>();
            for (var page = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage; page != null && !now.Contains(page); page = Inner(page))
                now.Add(page);
            List<Page> before;
            lock (gate)
            {
                before = chain;
                chain = now;
            }
            foreach (var page in before.Where(p => !now.Contains(p)))
                page.PropertyChanged -= OnChanged;
            foreach (var page in Enumerable.Reverse(before).Where(p => !now.Contains(p)))
                page.SendDisappearing();
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                page.PropertyChanged += OnChanged;
                page.IsPlatformEnabled = true;
                if (page is FlyoutPage flyout && flyout.Flyout != null)
                    flyout.Flyout.IsPlatformEnabled = true;
            }
            var leaf = now.LastOrDefault();
            if (leaf != CurrentPage)
            {
                CurrentPage = leaf;
                if (leaf != null)
                {
                    lock (gate) shown.Add(leaf);
                    Console.WriteLine("[screen] " + leaf.GetType().Name);
                }
            }
            foreach (var page in now.Where(p => !before.Contains(p)))
                page.SendAppearing();
            if (leaf != null && !before.Contains(leaf))
                PageShown?.Invoke(leaf);
        }

        static string NextAnswer()
        {
            lock (gate) return answers.Count > 0 ? answers.Dequeue() : null;
        }

        static void Record(Dialog dialog)
        {
            lock (gate) dialogs.Add(dialog);
            Console.WriteLine((dialog.Kind == "alert" ? "[alert] " : $"[alert] ({dialog.Kind}) ") + dialog);
            DialogShown?.Invoke(dialog);
        }

        // A queued answer that is not one of the buttons can't be tapped: the dialog is dismissed instead.
        static string Pick(IReadOnlyList<string> buttons, string cancel)
        {
            var answer = NextAnswer();
            if (answer == null)
                return cancel;
            if (buttons.Contains(answer))
                return answer;
            Console.WriteLine($"[alert] the queued answer \"{answer}\" is not a button here; dismissed");
            return cancel;
        }

        static void OnAlert(Page page, AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
            var answer = Pick(buttons, args.Cancel);
            Record(new Dialog { Kind = "alert", Page = page, Title = args.Title, Message = args.Message, Buttons = buttons, Answer = answer });
            bool accepted = args.Accept != null && answer == args.Accept;
            HeadlessPlatform.Post(() => args.SetResult(accepted));
        }

        static void OnActionSheet(Page page, ActionSheetArguments args)
        {
            var buttons = new[] { args.Cancel, args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>())
                .Where(b => b != null).ToArray();
            var answer = Pick(buttons, args.Cancel);
            Record(new Dialog { Kind = "actionsheet", Page = page, Title = args.Title, Buttons = buttons, Answer = answer });
            HeadlessPlatform.Post(() => args.SetResult(answer));
        }

        static void OnPrompt(Page page, PromptArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
            var typed = NextAnswer();
            string result = typed == null || typed == args.Cancel ? null
                : typed == args.Accept ? args.InitialValue ?? "" : typed;
            Record(new Dialog { Kind = "prompt", Page = page, Title = args.Title, Message = args.Message, Buttons = buttons, Answer = result });
            HeadlessPlatform.Post(() => args.SetResult(result));
        }
    }
}
