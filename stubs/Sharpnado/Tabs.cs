// Stand-in for Sharpnado.Tabs (not served here), written from the callers (MarketHomeTabbedPage, App): a tab bar
// (TabHostView with BottomTabItem tabs; a tap on a tab selects it) and a ViewSwitcher that shows the child at
// SelectedIndex, creating a LazyView's view the first time it is shown. Plain Forms views, no native renderers.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool useFastRenderers)
        {
        }
    }

    public enum TabType
    {
        Fixed,
    }

    /// <summary>A tab of a TabHostView; the host sets IsSelected.</summary>
    public abstract class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false,
                propertyChanged: (b, o, n) => ((TabItem)b).OnSelectionChanged());

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        protected virtual void OnSelectionChanged()
        {
        }
    }

    /// <summary>A bottom-bar tab: an icon over a label, the label in SelectedTabColor while selected.</summary>
    public class BottomTabItem : TabItem
    {
        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(BottomTabItem));

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(BottomTabItem));

        public static readonly BindableProperty LabelSizeProperty =
            BindableProperty.Create(nameof(LabelSize), typeof(double), typeof(BottomTabItem), 12.0);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(BottomTabItem));

        public static readonly BindableProperty SelectedTabColorProperty =
            BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(BottomTabItem), Color.Default,
                propertyChanged: (b, o, n) => ((BottomTabItem)b).OnSelectionChanged());

        public static readonly BindableProperty UnselectedLabelColorProperty =
            BindableProperty.Create(nameof(UnselectedLabelColor), typeof(Color), typeof(BottomTabItem), Color.Default,
                propertyChanged: (b, o, n) => ((BottomTabItem)b).OnSelectionChanged());

        readonly Xamarin.Forms.Label label;

        public BottomTabItem()
        {
            var icon = new Image { HorizontalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
            label = new Xamarin.Forms.Label { HorizontalOptions = LayoutOptions.Center };
            label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            label.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding(nameof(LabelSize), source: this));
            label.SetBinding(Xamarin.Forms.Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            Content = new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center, Children = { icon, label } };
            OnSelectionChanged();
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public double LabelSize
        {
            get => (double)GetValue(LabelSizeProperty);
            set => SetValue(LabelSizeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public Color SelectedTabColor
        {
            get => (Color)GetValue(SelectedTabColorProperty);
            set => SetValue(SelectedTabColorProperty, value);
        }

        public Color UnselectedLabelColor
        {
            get => (Color)GetValue(UnselectedLabelColorProperty);
            set => SetValue(UnselectedLabelColorProperty, value);
        }

        protected override void OnSelectionChanged()
        {
            if (label != null)
                label.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
        }
    }

    /// <summary>
    /// The tab bar: its Tabs side by side in equal columns (a hidden tab takes no room). A tap on a tab sets
    /// SelectedIndex to that tab's position in Tabs, and the tab at SelectedIndex is marked selected.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class TabHostView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((TabHostView)b).UpdateSelection());

        public static readonly BindableProperty TabTypeProperty =
            BindableProperty.Create(nameof(TabType), typeof(TabType), typeof(TabHostView), TabType.Fixed);

        readonly Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

        public TabHostView()
        {
            Tabs.CollectionChanged += OnTabsChanged;
            Content = grid;
        }

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabType TabType
        {
            get => (TabType)GetValue(TabTypeProperty);
            set => SetValue(TabTypeProperty, value);
        }

        void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var old in grid.Children.OfType<TabItem>().ToList())
            {
                old.PropertyChanged -= OnTabPropertyChanged;
                old.GestureRecognizers.Clear();
            }
            grid.Children.Clear();

            for (var i = 0; i < Tabs.Count; i++)
            {
                var tab = Tabs[i];
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, args) => SelectedIndex = Tabs.IndexOf(tab);
                tab.GestureRecognizers.Add(tap);
                tab.PropertyChanged += OnTabPropertyChanged;
                grid.Children.Add(tab, i, 0);
            }
            UpdateColumns();
            UpdateSelection();
        }

        void OnTabPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsVisibleProperty.PropertyName)
                UpdateColumns();
        }

        void UpdateColumns()
        {
            grid.ColumnDefinitions.Clear();
            foreach (var tab in Tabs)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = tab.IsVisible ? GridLength.Star : new GridLength(0) });
        }

        void UpdateSelection()
        {
            for (var i = 0; i < Tabs.Count; i++)
                Tabs[i].IsSelected = i == SelectedIndex;
        }
    }

    /// <summary>A ViewSwitcher child whose view is made when it is first shown.</summary>
    interface ILazyView
    {
        void SetShown(bool shown);
    }

    /// <summary>
    /// A placeholder that creates its TView (which takes this view's BindingContext) when first shown; the view
    /// is visible only while its ViewSwitcher shows it.
    /// </summary>
    public class LazyView<TView> : ContentView, ILazyView
        where TView : View, new()
    {
        public bool IsLoaded { get; private set; }

        public void LoadView()
        {
            if (IsLoaded)
                return;
            IsLoaded = true;
            Content = new TView();
        }

        void ILazyView.SetShown(bool shown)
        {
            if (shown)
                LoadView();
            if (Content != null)
                Content.IsVisible = shown;
        }
    }

    /// <summary>
    /// Holds its children one over another and shows only the child at SelectedIndex (if that child is visible);
    /// the others are given no room, and a LazyView's view is made when first selected and hidden while another
    /// child is selected. Animate is held (nothing is animated here).
    /// </summary>
    public class ViewSwitcher : Layout<View>
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((ViewSwitcher)b).ShowSelected());

        public static readonly BindableProperty AnimateProperty =
            BindableProperty.Create(nameof(Animate), typeof(bool), typeof(ViewSwitcher), false);

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        /// <summary>The child at SelectedIndex, or null.</summary>
        View SelectedView => SelectedIndex >= 0 && SelectedIndex < Children.Count ? Children[SelectedIndex] : null;

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            ShowSelected();
        }

        void ShowSelected()
        {
            var selected = SelectedView;
            foreach (var child in Children)
            {
                if (child is ILazyView lazy)
                    lazy.SetShown(child == selected);
            }
            InvalidateLayout();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var selected = SelectedView;
            return selected != null && selected.IsVisible
                ? selected.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins)
                : new SizeRequest(new Size(0, 0));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var selected = SelectedView;
            foreach (var child in Children)
            {
                if (child == selected && child.IsVisible)
                    LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, height));
                else
                    child.Layout(new Rectangle(x, y, 0, 0));
            }
        }
    }
}
