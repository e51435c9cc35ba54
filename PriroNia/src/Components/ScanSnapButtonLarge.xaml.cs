/*
 * Presents a large scan button from compiled XAML and exposes a bindable command property,
 * TappedCommand, so a page or binding can supply the command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanSnapButtonLarge : ContentView
    {
        /// <summary>
        /// Backing store for TappedCommand; its default is null, so no command is set until one is
        /// bound or assigned.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(propertyName: "TappedCommand", returnType: typeof(System.Windows.Input.ICommand), 
            declaringType: typeof(ScanSnapButtonSmall), defaultValue: default(System.Windows.Input.ICommand));


        public ScanSnapButtonLarge()
        {
            // Builds the child elements declared in the paired XAML.
            InitializeComponent();
        }


        public System.Windows.Input.ICommand TappedCommand
        {
            get { return (System.Windows.Input.ICommand) GetValue(TappedCommandProperty); }
            set
            {
                // Assigning the same command again returns early, skipping the store and the
                // notification below.
                if (Equals(TappedCommand, value))
                    return;
        
                SetValue(TappedCommandProperty, value);
                
                // Raises a change notification named after this property, taken from the caller
                // member name.
                OnPropertyChanged();
            }
        }
    }
}
