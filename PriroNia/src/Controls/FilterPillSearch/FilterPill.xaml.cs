/*
 * Shows a filter name in a pill-shaped frame with an optional glyph, and switches the frame
 * between the "Normal" and "Selected" visual states as Active changes. Each public property is
 * backed by a bindable property, and each setter writes and raises a change notification only when
 * the value differs. A tap raises Tapped. The close button clears Active, which returns the pill
 * to "Normal" through the Active change callback, and then raises ClearFilterTapped.
 */
using System;
using System.Windows.Input;
using PriroNia.Controls.TappableLayouts;
using Xamarin.Forms;

namespace PriroNia.Controls.FilterPillSearch
{
    public partial class FilterPill : Frame
    {
        public static readonly BindableProperty GlyphCodeProperty =
            BindableProperty.Create(nameof(GlyphCode), typeof(string), typeof(Label), null, BindingMode.OneWay);

        public static readonly BindableProperty FilterNameProperty =
            BindableProperty.Create(nameof(FilterName), typeof(string), typeof(Label), null, BindingMode.OneWay);

        /// <summary>
        /// Only this property has a change callback, so only changes to Active move the pill
        /// between visual states.
        /// </summary>
        public static readonly BindableProperty ActiveProperty =
            BindableProperty.Create(nameof(Active), typeof(bool), typeof(Label), null, BindingMode.OneWay, propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty ShowGlyphProperty =
            BindableProperty.Create(nameof(ShowGlyph), typeof(bool), typeof(Label), null, BindingMode.OneWay);

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(TappableFrame), null, BindingMode.OneWay);

        public static readonly BindableProperty TappedCommandParameterProperty =
            BindableProperty.Create(nameof(TappedCommandParameter), typeof(object), typeof(TappableFrame), null, BindingMode.OneWay);

        public event EventHandler Tapped;
        public event EventHandler ClearFilterTapped;

        public string GlyphCode
        {
            get => (string)GetValue(GlyphCodeProperty);
            set
            {
                // The ordinal check skips SetValue and the extra notification when the same text
                // is assigned again; null compared with null counts as equal.
                if (!string.Equals(GlyphCode, value, StringComparison.Ordinal))
                {
                    SetValue(GlyphCodeProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public string FilterName
        {
            get => (string)GetValue(FilterNameProperty);
            set
            {
                if (!string.Equals(FilterName, value, StringComparison.Ordinal))
                {
                    SetValue(FilterNameProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public bool Active
        {
            get => (bool)GetValue(ActiveProperty);
            set
            {
                if (Active != value)
                {
                    SetValue(ActiveProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public bool ShowGlyph
        {
            get => (bool)GetValue(ShowGlyphProperty);
            set
            {
                if (ShowGlyph != value)
                {
                    SetValue(ShowGlyphProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set
            {
                if (!Equals(TappedCommand, value))
                {
                    SetValue(TappedCommandProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public object TappedCommandParameter
        {
            get => GetValue(TappedCommandParameterProperty);
            set
            {
                if (!Equals(TappedCommandParameter, value))
                {
                    SetValue(TappedCommandParameterProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The state is applied directly here rather than waiting for a change of Active.
        /// </summary>
        public FilterPill()
        {
            InitializeComponent();
            GoToState(false);
        }

        public FilterPill(string name)
        {
            InitializeComponent();
            // Runs before GoToState so the name, glyph and label layout are in place when the
            // initial "Normal" state is applied.
            SetupFilterPill(name);
            GoToState(false);
        }

        private void SetupFilterPill(string name)
        {
            FilterName = name;
            // On a null or empty name only FilterName is set, and ShowGlyph and the label layout
            // are left unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                switch (name)
                {
                    case "Velviza":
                        GlyphCode = "\uE938";
                        break;
                    case "visited":
                        GlyphCode = "\uE945";
                        break;
                }

                // For example, "visited" sets a glyph code, so ShowGlyph becomes true. Any other
                // non-empty name leaves GlyphCode at its current value, and ShowGlyph follows
                // whether that value is empty.
                ShowGlyph = !string.IsNullOrEmpty(GlyphCode);
                DisplayLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            }
        }

        /// <summary>
        /// Reads the control's current Active instead of newValue; after the change these two
        /// values are the same.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FilterPill)bindable;

            if (control != null)
                control.GoToState(control.Active);
        }

        private void CloseButtonPressed(object sender, EventArgs e)
        {
            // Clearing Active first means the pill is already back in "Normal" when
            // ClearFilterTapped handlers run. If Active is already false, this assignment does
            // nothing.
            Active = false;
            ClearFilterTapped?.Invoke(this, e);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Only raises the event; TappedCommand and TappedCommandParameter are not used here.
            Tapped?.Invoke(this, e);
        }

        /// <summary>
        /// Maps true to "Selected" and false to "Normal", applied to the element named Pill rather
        /// than to this frame.
        /// </summary>
        private void GoToState(bool isActive)
        {
            var visualState = isActive ? "Selected" : "Normal";
            VisualStateManager.GoToState(Pill, visualState);
        }
    }
}
