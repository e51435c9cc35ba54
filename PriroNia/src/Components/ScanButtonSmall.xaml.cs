using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanButtonSmall
    {
        /// <summary>
        /// Command stored as a two-way bindable property with no default, so a binding can set it
        /// or read it back.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ScanButtonSmall), null, BindingMode.TwoWay);

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set
            {
                // Assigning the command already held returns early, so no change notification is
                // raised.
                if (Equals(TappedCommand, value)) return;

                SetValue(TappedCommandProperty, value);
                OnPropertyChanged(nameof(TappedCommand));
            }
        }

        /// <summary>
        /// Builds the compiled XAML layout defined in the paired markup file.
        /// </summary>
        public ScanButtonSmall() => InitializeComponent();
    }
}
