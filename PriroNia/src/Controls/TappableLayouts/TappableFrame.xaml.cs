/*
 * Frame whose tap handler raises a Tapped event with the frame as sender, and which also exposes
 * bindable TappedCommand and TappedCommandParameter properties for bindings.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Controls.TappableLayouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TappableFrame : Xamarin.Forms.Frame
    {
        public event EventHandler Tapped;

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(
                "TappedCommand",
                typeof(ICommand),
                typeof(TappableFrame),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// The setter returns early when the new command equals the current one, so a repeated
        /// assignment raises no extra notification.
        /// </summary>
        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set
            {
                if (Equals(TappedCommand, value))
                    return;
                SetValue(TappedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty TappedCommandParameterProperty =
            BindableProperty.Create(
                "TappedCommandParameter",
                typeof(object),
                typeof(TappableFrame),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Compared with Equals, so a parameter equal by value to the current one is treated as
        /// unchanged.
        /// </summary>
        public object TappedCommandParameter
        {
            get => GetValue(TappedCommandParameterProperty);
            set
            {
                if (Equals(TappedCommandParameter, value))
                    return;
                SetValue(TappedCommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        public TappableFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the recognizer's EventArgs through unchanged but replaces the sender with the
        /// frame itself.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Tapped?.Invoke(this, e);
        }
    }
}
