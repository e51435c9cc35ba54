/*
 * A reusable view exposing a help command and a text color as bindable properties, so a page can
 * set or bind them like any built-in control property.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpAndSupportControl : ContentView
    {
        /// <summary>
        /// Registered without a default value, so the command stays null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty GetHelpCommandProperty = BindableProperty.Create(
            nameof(GetHelpCommand),
            typeof(ICommand),
            typeof(HelpAndSupportControl));

        public ICommand GetHelpCommand
        {
            get => (ICommand) GetValue(GetHelpCommandProperty);
            set
            {
                // Assigning the same command again, as judged by Equals, returns early without
                // storing it or raising a change notification.
                if (Equals(GetHelpCommand, value))
                {
                    return;
                }

                SetValue(GetHelpCommandProperty, value);

                OnPropertyChanged(nameof(GetHelpCommand));
            }
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(HelpAndSupportControl));

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set
            {
                // Color is compared by value, so setting an equal color leaves the property
                // untouched and raises no notification.
                if (TextColor == value)
                {
                    return;
                }

                SetValue(TextColorProperty, value);

                OnPropertyChanged(nameof(TextColor));
            }
        }

        public HelpAndSupportControl()
        {
            // Builds the view's child controls from its XAML, which XamlCompilation compiles ahead
            // of time.
            InitializeComponent();
        }
    }
}
