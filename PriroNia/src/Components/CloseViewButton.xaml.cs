/*
 * A reusable close-button view that exposes its tap command and glyph background color as bindable
 * properties, so XAML or bindings can set them.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloseViewButton : ContentView {
        /// <summary>
        /// Defaults to null and binds one-way, so values flow only from the binding source into
        /// this view.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(CloseViewButton), null,
                BindingMode.OneWay);

        /// <summary>
        /// Falls back to white when nothing sets or binds a color.
        /// </summary>
        public static readonly BindableProperty GlyphBackgroundColorProperty =
            BindableProperty.Create(nameof(GlyphBackgroundColor), typeof(Color), typeof(CloseViewButton), Color.White,
                BindingMode.OneWay);

        public CloseViewButton() {
            // Builds the view's content from its compiled XAML.
            InitializeComponent();
        }

        /// <summary>
        ///     When tapped
        /// </summary>
        public ICommand TappedCommand {
            get => (ICommand) GetValue(TappedCommandProperty);
            set {
                // Returns early when the same command is assigned again, so no redundant store or
                // change notification occurs.
                if (Equals(TappedCommand, value)) {
                    return;
                }

                SetValue(TappedCommandProperty, value);
                OnPropertyChanged(nameof(TappedCommand));
            }
        }

        public Color GlyphBackgroundColor {
            get => (Color) GetValue(GlyphBackgroundColorProperty);
            set {
                // Color is a struct compared by value, so assigning an equal color does nothing.
                if (GlyphBackgroundColor == value) {
                    return;
                }

                SetValue(GlyphBackgroundColorProperty, value);
                OnPropertyChanged(nameof(GlyphBackgroundColor));
            }
        }
    }
}
