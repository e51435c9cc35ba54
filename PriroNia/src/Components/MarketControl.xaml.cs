/*
 * Hosts a market entry view whose flags and commands are bound from a parent, and routes one
 * internal tap command to one of two commands the parent supplies. The constructor builds the XAML
 * tree and then creates the internal command. When that command runs, the handler reads the guest
 * flag and the registration-requirement flag. A guest on a market that needs registration is sent
 * to the log-in command, and anyone else is sent to the registration command with the bound market
 * item. Each property setter skips unchanged values before storing the new value and raising a
 * change notification.
 */
using System.Windows.Input;
using PriroNia.Models.MarketsPageItems;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketControl : ContentView
    {
        /// <summary>
        /// Backing store for InternalRegistrationSectionTappedCommand, kept as a plain field rather
        /// than in bindable property storage.
        /// </summary>
        private Command fcs;

        /// <summary>
        /// Each bindable property is registered under the same name as its CLR wrapper with one-way
        /// binding, so values flow from the parent's bindings into this view only.
        /// </summary>
        public static readonly BindableProperty IsUserGuestProperty = BindableProperty.Create("IsUserGuest", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty DoesMarketRequireRegistrationProperty = BindableProperty.Create("DoesMarketRequireRegistration", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty IsUserRegisteredProperty = BindableProperty.Create("IsUserRegistered", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty IsParentBusyProperty = BindableProperty.Create("IsParentBusy", typeof(bool), typeof(MarketControl), null, BindingMode.OneWay, null);

        public static readonly BindableProperty LogInTappedCommandProperty = BindableProperty.Create("LogInTappedCommand", typeof(ICommand), typeof(MarketControl), null, BindingMode.OneWay, null);
        public static readonly BindableProperty RegistrationSectionTappedCommandProperty = BindableProperty.Create("RegistrationSectionTappedCommand", typeof(ICommand), typeof(MarketControl), null, BindingMode.OneWay, null);
        /// <summary>
        /// Typed as BuyerMarketItem, and passed unchanged to RegistrationSectionTappedCommand when
        /// the registration path is taken.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(BuyerMarketItem), typeof(MarketControl), null, BindingMode.OneWay, null);

        #region Constructors

        public MarketControl()
        {
            InitializeComponent();

            // Created after InitializeComponent so the view tree exists first; the setter raises a
            // change notification, letting bindings on this property see the new command.
            InternalRegistrationSectionTappedCommand =
                new Command(OnInternalRegistrationSectionTappedCommand);
        }

        #endregion // Constructors

        #region Bindable Properties

        /// <summary>
        /// Gets or sets whether the current user is a guest user.
        /// </summary>
        public bool IsUserGuest
        {
            get
            {
                return (bool)GetValue(IsUserGuestProperty);
            }
            set
            {
                // Returning early on an equal value stops the change notification below from
                // firing when nothing changed; every setter in this class has the same guard.
                if (IsUserGuest == value)
                {
                    return;
                }

                SetValue(
                    IsUserGuestProperty,
                    value);
                OnPropertyChanged(nameof(IsUserGuest));
            }
        }

        /// <summary>
        /// Gets or sets whether the market requires registration.
        /// </summary>
        public bool DoesMarketRequireRegistration
        {
            get
            {
                return (bool)GetValue(DoesMarketRequireRegistrationProperty);
            }
            set
            {
                if (DoesMarketRequireRegistration == value)
                {
                    return;
                }

                SetValue(
                    DoesMarketRequireRegistrationProperty,
                    value);
                OnPropertyChanged(nameof(DoesMarketRequireRegistration));
            }
        }

        /// <summary>
        /// Gets or sets whether the user is already registered.
        /// </summary>
        public bool IsUserRegistered
        {
            get
            {
                return (bool)GetValue(IsUserRegisteredProperty);
            }
            set
            {
                if (IsUserRegistered == value)
                {
                    return;
                }

                SetValue(
                    IsUserRegisteredProperty,
                    value);
                OnPropertyChanged(nameof(IsUserRegistered));
            }
        }

        /// <summary>
        /// Gets or sets whether the parent is busy.
        /// </summary>
        public bool IsParentBusy
        {
            get
            {
                return (bool)GetValue(IsParentBusyProperty);
            }
            set
            {
                if (IsParentBusy == value)
                {
                    return;
                }

                SetValue(
                    IsParentBusyProperty,
                    value);
                OnPropertyChanged(nameof(IsParentBusy));
            }
        }

        /// <summary>
        /// Gets or sets the command for when the login section has been tapped.
        /// </summary>
        public ICommand LogInTappedCommand
        {
            get
            {
                return (ICommand)GetValue(LogInTappedCommandProperty);
            }
            set
            {
                // Commands are compared by reference, so assigning a different command instance is
                // always stored and notified.
                if (LogInTappedCommand == value)
                {
                    return;
                }

                SetValue(
                    LogInTappedCommandProperty,
                    value);
                OnPropertyChanged(nameof(LogInTappedCommand));
            }
        }

        /// <summary>
        /// Gets or sets the command for when the registration section has
        /// been tapped.
        /// </summary>
        public ICommand RegistrationSectionTappedCommand
        {
            get
            {
                return (ICommand)GetValue(RegistrationSectionTappedCommandProperty);
            }
            set
            {
                if (RegistrationSectionTappedCommand == value)
                {
                    return;
                }

                SetValue(
                    RegistrationSectionTappedCommandProperty,
                    value);
                OnPropertyChanged(nameof(RegistrationSectionTappedCommand));
            }
        }

        /// <summary>
        /// Gets or sets the Internal RegistrationSectionTapped command.
        /// </summary>
        public Command InternalRegistrationSectionTappedCommand
        {
            get => fcs;
            set
            {
                if (fcs == value)
                {
                    return;
                }

                fcs = value;
                OnPropertyChanged(nameof(InternalRegistrationSectionTappedCommand));
            }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        public object CommandParameter
        {
            get
            {
                // The stored value is read back as a BuyerMarketItem even though the wrapper
                // exposes it as object.
                return (BuyerMarketItem)GetValue(CommandParameterProperty);
            }
            set
            {
                // Uses object.Equals rather than ==, so a parameter that compares equal by value
                // counts as unchanged and is not stored again.
                if (Equals(CommandParameter, value))
                {
                    return;
                }

                SetValue(
                    CommandParameterProperty,
                    value);
                OnPropertyChanged(nameof(CommandParameter));
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Runs when the internal command executes; the route depends only on IsUserGuest and
        /// DoesMarketRequireRegistration, not on IsUserRegistered or IsParentBusy.
        /// </summary>
        private void OnInternalRegistrationSectionTappedCommand()
        {
            // Both flags must be true to divert to log-in; for example, a guest (true) on a market
            // that does not require registration (false) skips this branch and goes on to the
            // registration path.
            if (IsUserGuest &&
                DoesMarketRequireRegistration)
            {
                // Log-in runs with a null parameter and the method returns, so the registration
                // command never runs for a guest on such a market, even when no log-in command is
                // set.
                LogInTappedCommand?.Execute(null);
                return;
            }

            // If either the command or the parameter is missing, the tap does nothing; CanExecute
            // is not checked before Execute.
            if (RegistrationSectionTappedCommand != null &&
                CommandParameter != null)
            {
                RegistrationSectionTappedCommand.Execute(CommandParameter);
            }
        }
        #endregion
    }
}
