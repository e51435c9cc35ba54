/*
 * Code-behind for a XAML-compiled control that exposes two one-way bindable command properties,
 * both null by default, which the markup or a hosting page can bind to.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanSnapButton
    {
        #region "XAML Binding Properties"
        /// <summary>
        /// Uses one-way binding, so the control receives a command from its binding source but
        /// never writes one back.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand),
                typeof(ICommand),
                typeof(ScanSnapButton),
                default(ICommand),
                BindingMode.OneWay);
        
        public static readonly BindableProperty ButtonTappedCommandProperty =
            BindableProperty.Create(nameof(ButtonTappedCommand),
                typeof(ICommand),
                typeof(AppActionButton),
                default(ICommand),
                BindingMode.OneWay);
        
        public ICommand TappedCommand
        {
            get => (ICommand) GetValue(TappedCommandProperty);
            set
            {
                // object.Equals treats two nulls as equal, so reassigning the same command or null
                // skips SetValue and the extra change notification.
                if (Equals(TappedCommand, value))
                    return;
                SetValue(TappedCommandProperty, value);
                // With no argument, CallerMemberName supplies the name "TappedCommand".
                OnPropertyChanged();
            }
        }
        
        public ICommand ButtonTappedCommand
        {
            get => (ICommand) GetValue(ButtonTappedCommandProperty);
            set
            {
                // Same guard as TappedCommand: an equal value leaves the bindable value untouched.
                if (Equals(ButtonTappedCommand, value))
                    return;
                this.SetValue(ButtonTappedCommandProperty, value);
                this.OnPropertyChanged();
            }
        }

        #endregion
        #region "Constructor"
        public ScanSnapButton()
        {
            // Builds the control's visual tree from its compiled XAML.
            InitializeComponent();
        }
        #endregion
    }
}
