/*
 * A Grid-based Xamarin.Forms control, laid out by its compiled XAML, that exposes bindable
 * properties for a title and its opacity, glyphs for a button and a title icon, visibility flags,
 * line breaking and two tap commands. Each CLR property wraps a BindableProperty: the getter casts
 * GetValue, and the setter returns early on an equal value or else calls SetValue and then
 * OnPropertyChanged. A binding that targets a property writes through SetValue directly and
 * bypasses that setter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppActionButton : Grid

    {
        public AppActionButton()
        {
            // Builds the child elements declared in the XAML.
            InitializeComponent();
        }

        /// <summary>
        /// The default is null, so no title text shows until one is set or bound.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(AppActionButton), default(string));

        /// <summary>
        /// The cast makes the default a double, matching the declared return type; Create rejects a
        /// default whose type does not match, so a plain int 1 would throw when the class is first
        /// used.
        /// </summary>
        public static readonly BindableProperty TitleOpacityProperty =
            BindableProperty.Create(nameof(TitleOpacity), typeof(double), typeof(AppActionButton), (double)1);

        /// <summary>
        /// Starts true, so the button shows unless a caller sets or binds it to false.
        /// </summary>
        public static readonly BindableProperty IsButtonVisibleProperty =
            BindableProperty.Create(nameof(IsButtonVisible), typeof(bool), typeof(AppActionButton), true);

        public static readonly BindableProperty ButtonGlyphProperty =
            BindableProperty.Create(nameof(ButtonGlyph), typeof(string), typeof(AppActionButton), default(string));

        /// <summary>
        /// The command defaults to null, so a tap does nothing until a command is supplied.
        /// </summary>
        public static readonly BindableProperty ButtonTappedCommandProperty =
            BindableProperty.Create(nameof(ButtonTappedCommand), typeof(System.Windows.Input.ICommand), typeof(AppActionButton), default(System.Windows.Input.ICommand));

        public static readonly BindableProperty TitleSectionTappedCommandProperty =
            BindableProperty.Create(nameof(TitleSectionTappedCommand), typeof(System.Windows.Input.ICommand), typeof(AppActionButton), default(System.Windows.Input.ICommand));

        public static readonly BindableProperty LineBreakModeProperty =
            BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(AppActionButton), LineBreakMode.WordWrap);

        public static readonly BindableProperty TitleIconGlyphProperty =
            BindableProperty.Create(nameof(TitleIconGlyph), typeof(string), typeof(AppActionButton), default(string));

        public static readonly BindableProperty IsTitleIconVisibleProperty =
            BindableProperty.Create(nameof(IsTitleIconVisible), typeof(bool), typeof(AppActionButton), true);

        /// <summary>
        /// Also defaults to true, like the two visibility flags.
        /// </summary>
        public static readonly BindableProperty ShouldSetTitleRightMarginProperty =
            BindableProperty.Create(nameof(ShouldSetTitleRightMargin), typeof(bool), typeof(AppActionButton), true);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                // The comparison is ordinal and case-sensitive, so changing "Save" to "save" still
                // updates, while null followed by null counts as equal and returns early.
                if (string.Equals(Title, value, StringComparison.Ordinal))
                    return;

                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        public double TitleOpacity
        {
            get => (double)GetValue(TitleOpacityProperty);
            set
            {
                // Exact double equality: setting 0.5 twice skips the second call, but NaN never
                // equals itself, so assigning NaN always goes on to SetValue.
                if (TitleOpacity == value)
                    return;
                SetValue(TitleOpacityProperty, value);
                OnPropertyChanged(nameof(TitleOpacity));
            }
        }

        public bool IsButtonVisible
        {
            get => (bool)GetValue(IsButtonVisibleProperty);
            set
            {
                if (IsButtonVisible == value)
                    return;

                SetValue(IsButtonVisibleProperty, value);
                OnPropertyChanged(nameof(IsButtonVisible));
            }
        }

        public bool ShouldSetTitleRightMargin
        {
            get => (bool)GetValue(ShouldSetTitleRightMarginProperty);
            set
            {
                // On an equal value the setter returns before SetValue, so no change notification
                // is raised.
                if (ShouldSetTitleRightMargin == value)
                    return;

                SetValue(ShouldSetTitleRightMarginProperty, value);
                OnPropertyChanged(nameof(ShouldSetTitleRightMargin));
            }
        }

        public string ButtonGlyph
        {
            get => (string)GetValue(ButtonGlyphProperty);
            set
            {
                // Same ordinal rule as Title: a glyph string that differs only in case counts as a
                // change.
                if (string.Equals(ButtonGlyph, value, StringComparison.Ordinal))
                    return;

                SetValue(ButtonGlyphProperty, value);
                OnPropertyChanged(nameof(ButtonGlyph));
            }
        }

        public string TitleIconGlyph
        {
            get => (string)GetValue(TitleIconGlyphProperty);
            set
            {
                if (string.Equals(TitleIconGlyph, value, StringComparison.Ordinal))
                    return;

                SetValue(TitleIconGlyphProperty, value);
                OnPropertyChanged(nameof(TitleIconGlyph));
            }
        }

        public bool IsTitleIconVisible
        {
            get => (bool)GetValue(IsTitleIconVisibleProperty);
            set
            {
                // The same early return as IsButtonVisible applies to this flag.
                if (IsTitleIconVisible == value)
                    return;

                SetValue(IsTitleIconVisibleProperty, value);
                OnPropertyChanged(nameof(IsTitleIconVisible));
            }
        }

        public System.Windows.Input.ICommand ButtonTappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ButtonTappedCommandProperty);
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise calls the
                // command's own Equals, which for most commands compares references, so assigning
                // a new instance that wraps the same action still counts as a change.
                if (Equals(ButtonTappedCommand, value))
                    return;

                SetValue(ButtonTappedCommandProperty, value);
                OnPropertyChanged(nameof(ButtonTappedCommand));
            }
        }

        public System.Windows.Input.ICommand TitleSectionTappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TitleSectionTappedCommandProperty);
            set
            {
                // The same equality rule as ButtonTappedCommand applies here.
                if (Equals(TitleSectionTappedCommand, value))
                    return;
                SetValue(TitleSectionTappedCommandProperty, value);
                OnPropertyChanged(nameof(TitleSectionTappedCommand));
            }
        }

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set
            {
                // Enum values compare by their underlying number, so setting WordWrap again when
                // it is already the value does nothing.
                if (LineBreakMode == value)
                    return;

                SetValue(LineBreakModeProperty, value);
                OnPropertyChanged(nameof(LineBreakMode));
            }
        }
    }
}
