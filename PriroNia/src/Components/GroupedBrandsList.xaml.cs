/*
 * Shows visited brands as an alphabetical grouped list with a letter index down the right edge,
 * with the whole view built in code. Setting ItemSource runs OnBrandsPropertyChanged. It groups
 * the brands by upper-cased first letter, with digits under '#', stores the groups in GroupedItems
 * and makes the control visible. Both the main CollectionView and the index ListView bind to
 * GroupedItems. When the index list is resized, its row height and total height are recomputed.
 * Touches on the index turn a finger's Y position into a group number, and the main list scrolls
 * to that group.
 */
using PriroNia.Collections;
using PriroNia.DataStorage.Models;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Effects.TouchTrackingEffect;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroNia.Controls.TappableLayouts;
using PriroNia.Converters;
using PriroNia.Effects;
using PriroNia.Effects.TouchTrackingEffect.TouchTracking;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using TouchTracking = PriroNia.Effects.TouchTrackingEffect.TouchTracking;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupedBrandsList : ContentView
    {
        #region Fields
        /// <summary>
        /// Backing value for JumpListHeight; a plain field, so changes reach bindings only through
        /// the OnPropertyChanged call in its setter.
        /// </summary>
        private int	faz;
        /// <summary>
        /// Backing value for JumpListItemHeight, which the index rows bind their height to and the
        /// touch maths divides by.
        /// </summary>
        private int fba;

        /// <summary>
        /// True from a Pressed touch on the index until any touch event other than Pressed or Moved
        /// arrives.
        /// </summary>
        private bool	isBeingDragged;
        /// <summary>
        /// Id of the touch that started the current drag; Moved events carrying another id are
        /// ignored.
        /// </summary>
        private long	touchId;
        /// <summary>
        /// Group index last scrolled to, so a Moved event inside the same row neither scrolls nor
        /// clicks again.
        /// </summary>
        private int		lastIndex;

        /// <summary>
        /// Set to this control by InitializeComponent and used as the binding source inside
        /// templates.
        /// </summary>
        private GroupedBrandsList GroupedList;
        private CollectionView BrandsList;
        private ListView JumpList;
        #endregion

        #region Properties
        /// <summary>
        /// Command run when a brand tile is tapped; the tile binds to it with this control as
        /// source and passes its own brand as the parameter.
        /// </summary>
        public ICommand SelectBrandCommand
        {
            get => (ICommand)GetValue(SelectBrandCommandProperty);
            set
            {
                // The equality check skips SetValue and the extra notification when the same
                // command is assigned again.
                if (Equals(SelectBrandCommand, value))
                {
                    return;
                }

                SetValue(SelectBrandCommandProperty, value);
                OnPropertyChanged(nameof(SelectBrandCommand));
            }
        }

        /// <summary>
        /// Command run when a tile's footer is tapped, with that tile's brand as the parameter.
        /// </summary>
        public object TogglePlanForBrandCommand
        {
            get => GetValue(TogglePlanForBrandCommandProperty);
            set
            {
                if (Equals(TogglePlanForBrandCommand, value))
                {
                    return;
                }

                SetValue(TogglePlanForBrandCommandProperty, value);
                OnPropertyChanged(nameof(TogglePlanForBrandCommand));
            }
        }

        /// <summary>
        /// Assigning this runs OnBrandsPropertyChanged through the bindable property, which
        /// rebuilds GroupedItems.
        /// </summary>
        public ObservableCollection<Brand> ItemSource
        {
            get => (ObservableCollection<Brand>)GetValue(ItemSourceProperty);
            set
            {
                if (Equals(ItemSource, value))
                {
                    return;
                }

                SetValue(ItemSourceProperty, value);
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        /// <summary>
        /// Shared source of both lists: the main list shows every group with its brands, and the
        /// index shows one row per group key.
        /// </summary>
        public ObservableCollection<ObservableGroupCollection<char, VisitedBrand>> GroupedItems
        {
            get => (ObservableCollection<ObservableGroupCollection<char, VisitedBrand>>)GetValue(GroupedItemsProperty);
            set
            {
                if (Equals(GroupedItems, value))
                {
                    return;
                }

                SetValue(GroupedItemsProperty, value);
                OnPropertyChanged(nameof(GroupedItems));
            }
        }

        /// <summary>
        /// Shown in the empty view when no brands match.
        /// </summary>
        public string SearchString
        {
            get => (string)GetValue(SearchStringProperty);
            set
            {
                if (Equals(SearchString, value))
                {
                    return;
                }

                SetValue(SearchStringProperty, value);
                OnPropertyChanged(nameof(SearchString));
            }
        }

        /// <summary>
        /// Shown in the list header; OnBrandsPropertyChanged sets it to the brand count followed by
        /// " matching brands".
        /// </summary>
        public string ResultsText
        {
            get => (string)GetValue(ResultsTextProperty);
            set
            {
                if (Equals(ResultsText, value))
                {
                    return;
                }

                SetValue(ResultsTextProperty, value);
                OnPropertyChanged(nameof(ResultsText));
            }
        }

        /// <summary>
        /// Controls whether each tile's footer frame is visible.
        /// </summary>
        public bool ShowFooter
        {
            get => (bool)GetValue(ShowFooterProperty);
            set
            {
                if (Equals(ShowFooter, value))
                {
                    return;
                }

                SetValue(ShowFooterProperty, value);
                OnPropertyChanged(nameof(ShowFooter));
            }
        }

        /// <summary>
        /// Controls whether the plan status label and icon inside each tile's footer are visible.
        /// </summary>
        public bool EnableFooter
        {
            get => (bool)GetValue(EnableFooterProperty);
            set
            {
                if (Equals(EnableFooter, value))
                {
                    return;
                }

                SetValue(EnableFooterProperty, value);
                OnPropertyChanged(nameof(EnableFooter));
            }
        }

        /// <summary>
        /// Bound to the index list's HeightRequest and recomputed from the control's height in
        /// On_SizeChanged.
        /// </summary>
        public int JumpListHeight
        {
            get => faz;
            set
            {
                // Returning on an equal value stops the size handler from raising notifications
                // when a resize gives the same result.
                if (faz == value)
                {
                    return;
                }

                faz = value;
                OnPropertyChanged(nameof(JumpListHeight));
            }
        }

        /// <summary>
        /// Height of one index row, bound to each row's label and also used to turn a touch's Y
        /// position into a row number.
        /// </summary>
        public int JumpListItemHeight
        {
            get => fba;
            set
            {
                if (fba == value)
                {
                    return;
                }

                fba = value;
                OnPropertyChanged(nameof(JumpListItemHeight));
            }
        }
        #endregion

        #region EventHandlers
        public delegate void ListScrolledEventHandler(object sender, ItemsViewScrolledEventArgs args);
        /// <summary>
        /// Raised from the main list's Scrolled event with this control as sender, so the host page
        /// can follow scrolling without reaching the inner CollectionView.
        /// </summary>
        public event ListScrolledEventHandler ListScrolled;
        #endregion

        #region Init
        /// <summary>
        /// InitializeComponent must run first, because it creates JumpList; subscribing earlier
        /// would use a null field.
        /// </summary>
        public GroupedBrandsList()
        {
            InitializeComponent();

            JumpList.SizeChanged += On_SizeChanged;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Sizes the index from this control's height, not the index list's own height. With Height
        /// 500, hInc is 400, the row height is 400 / 28 = 14, of is 19, and JumpListHeight becomes
        /// 419. Setting JumpListHeight can resize the index and fire this handler again. It gives
        /// the same numbers as long as Height is unchanged, and the equality checks in the setters
        /// then stop the repeat.
        /// </summary>
        private void On_SizeChanged (object sender, EventArgs e)
		{
            double  hInc = Height * 0.8;
            int     ni   = 28;

            JumpListItemHeight = ((int)hInc / ni);

            int     of   = (int)(ni * 0.7);
            JumpListHeight = ((int)hInc + of);
        }

        private void On_Scrolled (object sender, ItemsViewScrolledEventArgs args)
		{
            // Raise the event
            ListScrolled?.Invoke(this, args);
        }

        /// <summary>
        /// Drives the index by hand: the list's scrolling is turned off by NoScrollListViewEffect,
        /// and the row position is worked out from Y.
        /// </summary>
        private void OnTouchEffectAction(object sender, TouchTracking.TouchActionEventArgs args)
		{
            switch (args.Type)
            {
                case TouchTracking.TouchActionType.Pressed:
                    // Start dragging on press
                    if (!isBeingDragged)
                    {
                        // The drag flag and touch id are recorded before the group check, so a
                        // press with no groups still starts a drag, and its Moved events then stop
                        // at the same check.
                        isBeingDragged = true;

                        touchId = args.Id;

                        // Each row is counted as JumpListItemHeight plus 0.7 tall. With rows of 14
                        // and Y = 100, idx is 100 / 14.7 ≈ 6.8, which becomes group 6 after the
                        // cast.
                        double idx = (args.Location.Y / (JumpListItemHeight + 0.7));
                        int groupCount = GroupedItems?.Count ?? 0;
                        if (groupCount == 0)
                            break;
                        // Clamping keeps touches above the first row or below the last row on
                        // group 0 or the last group, so ScrollTo never gets an index outside the
                        // groups.
                        idx = Math.Max(0, Math.Min(idx, groupCount - 1));
                        lastIndex = (int)idx;

                        // Scrolls to item 0 of the chosen group, without animation, so the group's
                        // first brand sits at the top while the finger moves.
                        BrandsList.ScrollTo(0, (int)idx, ScrollToPosition.Start, false);

                        HapticClick();
                    }
                    break;

                case TouchTracking.TouchActionType.Moved:
                    // If we are already dragging, and the touch event is a match, update the index
                    if (isBeingDragged && (touchId == args.Id))
                    {
                        // Same row maths as on press, repeated for each move of the tracked touch.
                        double idx = (args.Location.Y / (JumpListItemHeight + 0.7));
                        int groupCount = GroupedItems?.Count ?? 0;
                        if (groupCount == 0)
                            break;
                        idx = Math.Max(0, Math.Min(idx, groupCount - 1));
                        // If this is a new selection
                        if ((int)idx != lastIndex)
                        {
                            lastIndex = (int)idx;

                            BrandsList.ScrollTo(0, (int)idx, ScrollToPosition.Start, false);

                            HapticClick();
                        }
                    }
                    break;

                // Any other touch type ends the drag whatever its id, and clearing SelectedItem
                // removes any highlighted index row.
                default:
                    isBeingDragged = false;
                    JumpList.SelectedItem = null;
                    break;
            }
        }

        /// <summary>
        /// Every exception from the haptic call is swallowed, so a device without haptics or any
        /// other failure never interrupts index scrolling.
        /// </summary>
        private void HapticClick ()
		{
            // See if we support haptic feedback
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Runs whenever ItemSource changes. A null value returns early and leaves the current
        /// groups, text and visibility as they were. Every brand needs a non-empty Name, because
        /// the grouping reads Name[0].
        /// </summary>
        private static void OnBrandsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
            GroupedBrandsList list = (GroupedBrandsList)bindable;

            // Don't care if the values is set or not, always update
            if (newValue == null)
            {
                return;
            }

            // Load the new BrandInfo
            ObservableCollection<VisitedBrand> all = (ObservableCollection<VisitedBrand>)newValue;

            // Create a grouped list
            ObservableCollection<ObservableGroupCollection<char, VisitedBrand>> visibleBrands =
                new ObservableCollection<ObservableGroupCollection<char, VisitedBrand>>(all
                    .GroupBy(x =>
                    {
                        // Upper-casing merges "apple" and "Apple" into group 'A'; any digit
                        // (Unicode digits included) maps to '#'.
                        char    t = char.ToUpper (x.Name [0]);

                        if (char.IsDigit(t))
                            t = '#';

                        return (t);
                    })
                    .Select(x => new ObservableGroupCollection<char, VisitedBrand>(x))
                    .OrderBy(x => x.Key));

            // Move # to the bottom of the arrangement, if we have this group

            ObservableGroupCollection<char, VisitedBrand>   numC  = visibleBrands.FirstOrDefault (x => x.Key == '#');

            // OrderBy sorts '#' (code 35) ahead of letters, so names "Bose", "apple" and "3M" come
            // out as '#', 'A', 'B'. Removing the '#' group and adding it back gives 'A', 'B', '#'.
            if (numC != null)
            {
                visibleBrands.Remove(numC);
                visibleBrands.Add (numC);
            }

            // Replace the grouped list with a new one
            list.ResultsText = all.Count.ToString() + " matching brands";

            // The groups are copied into a new collection, so bindings see a changed GroupedItems
            // reference and both lists reload.
            list.GroupedItems = new ObservableCollection<ObservableGroupCollection<char, VisitedBrand>>(visibleBrands);

            // The control starts hidden in InitializeComponent and first appears here, once a
            // non-null source has been grouped.
            list.GroupedList.IsVisible = true;
        }
        #endregion

        #region Layout
        /// <summary>
        /// Builds in code the tree that XAML would otherwise create. It registers names and fills
        /// the fields, then adds the converters that the templates look up through FindResource.
        /// The grid has two columns: the brand list spans both and the index sits in the Auto
        /// column over the right edge.
        /// </summary>
        private void InitializeComponent() {
            var grid = new Grid();
            var brandsList = new CollectionView();
            var jumpList = new ListView();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("GroupedList", this);
            if (StyleId == null) StyleId = "GroupedList";
            nameScope.RegisterName("BrandsList", brandsList);
            if (brandsList.StyleId == null) brandsList.StyleId = "BrandsList";
            nameScope.RegisterName("JumpList", jumpList);
            if (jumpList.StyleId == null) jumpList.StyleId = "JumpList";

            GroupedList = this;
            BrandsList = brandsList;
            JumpList = jumpList;

            Resources = new ResourceDictionary {
                { "visibilityOneWayConverter", new VisibilityOneWayConverter() },
                { "marketPlanGlyphOneWayConverter", new MarketPlanGlyphOneWayConverter() },
                { "marketPlanVisitedOneWayConverter", new MarketPlanVisitedOneWayConverter() },
                { "visitedBrandToBackgroundColorOneWayConverter", new VisitedBrandToBackgroundColorOneWayConverter() },
                { "marketPlanningEnabledConverter", new MarketPlanningEnabledConverter() },
                { "InverseBooleanConverter", new InverseBooleanConverter() }
            };
            BackgroundColor = Color.White;
            IsVisible = false;

            grid.Margin = new Thickness(0, 0, 0, 0);
            grid.BackgroundColor = Color.White;
            grid.ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            };

            Grid.SetColumn(brandsList, 0);
            Grid.SetColumnSpan(brandsList, 2);
            brandsList.SetBinding(StructuredItemsView.FooterProperty, new Binding("."));
            brandsList.SetBinding(StructuredItemsView.HeaderProperty, new Binding("."));
            brandsList.IsGrouped = true;
            brandsList.ItemSizingStrategy = Device.RuntimePlatform == Device.Android
                ? ItemSizingStrategy.MeasureAllItems
                : ItemSizingStrategy.MeasureFirstItem;
            brandsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("GroupedItems", source: this));
            brandsList.Scrolled += On_Scrolled;
            brandsList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            brandsList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 0 };

            var emptyView = new StackLayout {
                Padding = new Thickness(0, 40, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center
            };
            emptyView.Children.Add(new Image {
                BackgroundColor = Color.Transparent,
                HeightRequest = 168,
                HorizontalOptions = LayoutOptions.Center,
                Source = "no_search_results",
                WidthRequest = 189
            });
            var searchLabel = new Label {
                Margin = new Thickness(20, 20, 20, 0),
                FontFamily = "AndmoreBold",
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                TextColor = Color.FromRgb(50, 50, 50),
                VerticalOptions = LayoutOptions.Center
            };
            searchLabel.SetBinding(Label.TextProperty, new Binding("SearchString", source: this));
            emptyView.Children.Add(searchLabel);
            emptyView.Children.Add(new Label {
                FontFamily = "AndmoreBook",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Text = "please try another search",
                TextColor = Color.FromRgb(50, 50, 50),
                TextTransform = TextTransform.Lowercase,
                VerticalOptions = LayoutOptions.Center
            });
            brandsList.EmptyView = emptyView;

            brandsList.HeaderTemplate = new DataTemplate(CreateResultsFooter);
            brandsList.FooterTemplate = new DataTemplate(CreateSpacerFooter);
            brandsList.ItemTemplate = new DataTemplate(CreateBrandItem);

            grid.Children.Add(brandsList);

            Grid.SetColumn(jumpList, 1);
            jumpList.BackgroundColor = Color.Transparent;
            jumpList.HasUnevenRows = true;
            jumpList.SetBinding(VisualElement.HeightRequestProperty, new Binding("JumpListHeight", source: this));
            jumpList.SetBinding(ListView.ItemsSourceProperty, new Binding("GroupedItems", source: this));
            jumpList.SelectionMode = ListViewSelectionMode.None;
            jumpList.SeparatorColor = Color.Transparent;
            jumpList.VerticalOptions = LayoutOptions.Start;
            jumpList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            jumpList.WidthRequest = 20;
            jumpList.Effects.Add(new NoScrollListViewEffect());
            var touchEffect = new TouchEffect();
            touchEffect.TouchAction += OnTouchEffectAction;
            jumpList.Effects.Add(touchEffect);

            jumpList.ItemTemplate = CreateJumpListItemTemplate();

            grid.Children.Add(jumpList);

            Content = grid;
        }

        /// <summary>
        /// These bindable properties default to TwoWay binding; only ItemSourceProperty has a
        /// change callback, and it is the one that regroups the data.
        /// </summary>
        public static readonly BindableProperty SelectBrandCommandProperty =
            BindableProperty.Create(nameof(SelectBrandCommand), typeof(ICommand), typeof(VisitedBrand), null, BindingMode.TwoWay);

        public static readonly BindableProperty TogglePlanForBrandCommandProperty =
            BindableProperty.Create(nameof(TogglePlanForBrandCommand), typeof(object), typeof(VisitedBrand), null, BindingMode.TwoWay);

        /// <summary>
        /// The propertyChanged hook ties the public input to the grouping logic; without it
        /// GroupedItems would never be filled.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(ObservableCollection<VisitedBrand>), typeof(GroupedBrandsList), null, BindingMode.TwoWay, propertyChanged: OnBrandsPropertyChanged);

        public static readonly BindableProperty GroupedItemsProperty =
           BindableProperty.Create(nameof(GroupedItems), typeof(ObservableCollection<ObservableGroupCollection<char, VisitedBrand>>), typeof(GroupedBrandsList), null, BindingMode.TwoWay);

        public static readonly BindableProperty SearchStringProperty =
           BindableProperty.Create(nameof(SearchString), typeof(string), typeof(string), null, BindingMode.TwoWay);

        public static readonly BindableProperty ResultsTextProperty =
           BindableProperty.Create(nameof(ResultsText), typeof(string), typeof(string), null, BindingMode.TwoWay);

        public static readonly BindableProperty ShowFooterProperty =
           BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(bool), false, BindingMode.TwoWay);

        public static readonly BindableProperty EnableFooterProperty =
           BindableProperty.Create(nameof(EnableFooter), typeof(bool), typeof(bool), false, BindingMode.TwoWay);

        /// <summary>
        /// Shared colour for the two divider lines in the results header.
        /// </summary>
        private static readonly Color DividerColor = Color.FromHex("#D8D8D8");

        /// <summary>
        /// Used as the list header: two Star columns with divider lines surround an Auto column,
        /// which keeps the results text centred between them at any width.
        /// </summary>
        private View CreateResultsFooter()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var leftLine = new BoxView
            {
                Margin = new Thickness(22, 0, 14, 0),
                BackgroundColor = DividerColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(leftLine, 0);
            grid.Children.Add(leftLine);

            var resultsLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 5),
                FontFamily = "SelvelixBold",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["TextColorSemiDark"],
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Binds to ResultsText on this control rather than the header's binding context, so
            // the count updates when the source is regrouped.
            resultsLabel.SetBinding(Label.TextProperty, new Binding(nameof(ResultsText), source: GroupedList));
            Grid.SetColumn(resultsLabel, 1);
            grid.Children.Add(resultsLabel);

            var rightLine = new BoxView
            {
                Margin = new Thickness(14, 0, 27, 0),
                BackgroundColor = DividerColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(rightLine, 2);
            grid.Children.Add(rightLine);

            return grid;
        }

        /// <summary>
        /// Used as the list footer: a single transparent 225-unit box that adds empty space after
        /// the last group.
        /// </summary>
        private View CreateSpacerFooter()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var spacer = new BoxView
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 225,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(spacer, 0);
            grid.Children.Add(spacer);

            return grid;
        }

		/// <summary>
		/// Looks up a resource on this view first, then on the application.
		/// </summary>
		private T FindResource<T>(string key)
		{
			// Local converters in this view's Resources are found first; other keys such as the
			// colour and style names come from the application dictionary.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}

		/// <summary>
		/// Builds the tile shown for each visited brand in the list.
		/// </summary>
		private object CreateBrandItem()
		{
			// Bindings in this template without a source resolve against the brand item, while the
			// two commands and the two footer flags use this control as source.
			var logo = new BrandImage();
			logo.SetBinding(BrandImage.BrandLogoProperty, "Logo");

			var nameLabel = new Label
			{
				Padding = new Thickness(0),
				BackgroundColor = Color.Transparent,
				FontAttributes = FontAttributes.Bold,
				FontFamily = "SelvelixBold",
				FontSize = 16,
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 1,
				TextColor = FindResource<Color>("TextColorDark")
			};
			nameLabel.SetBinding(Label.TextProperty, "Name");

			var shownByLabel = new Label
			{
				FontFamily = "SelvelixBook",
				FontSize = 10,
				MaxLines = 1,
				TextColor = FindResource<Color>("TextColorLight")
			};
			shownByLabel.SetBinding(VisualElement.IsVisibleProperty, "IsShownBy");
			// Shown only when IsShownBy is true, with ShownByName placed into the "Shown by"
			// format.
			shownByLabel.SetBinding(Label.TextProperty, new Binding("ShownByName", stringFormat: "Shown by {0:N}"));

			var showroomIcon = new Image
			{
				HeightRequest = 12,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 12,
				Source = new FontImageSource
				{
					FontFamily = "VelvizaIcons",
					Glyph = "\uE91A",
					Size = 12,
					Color = FindResource<Color>("AppDarkGreen")
				}
			};

			var showroomLabel = new Label
			{
				FontFamily = "SelvelixBold",
				FontSize = 12,
				TextColor = FindResource<Color>("AppDarkGreen"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			showroomLabel.SetBinding(Label.TextProperty, "ShowroomRoomIds");

			var showroomStack = new StackLayout
			{
				Margin = new Thickness(0, 3, 0, 0),
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				Orientation = StackOrientation.Horizontal,
				Children = { showroomIcon, showroomLabel }
			};

			var detailsStack = new StackLayout
			{
				Padding = new Thickness(0),
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = { nameLabel, shownByLabel, showroomStack }
			};

			var newLabel = new Label
			{
				Padding = new Thickness(0, 2, 0, 0),
				FontFamily = "SelvelixBold",
				FontSize = 12,
				HorizontalOptions = LayoutOptions.Center,
				Text = "New",
				TextColor = FindResource<Color>("AppDarkerGreen"),
				VerticalOptions = LayoutOptions.Center
			};

			var newBadge = new StackLayout
			{
				BackgroundColor = FindResource<Color>("ExtraLightGray"),
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = 35,
				Children = { newLabel }
			};
			// The "New" badge shows only for items whose IsNewToMarket is true.
			newBadge.SetBinding(VisualElement.IsVisibleProperty, "IsNewToMarket");

			var badgeStack = new StackLayout
			{
				Padding = new Thickness(0, 0, 10, 0),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Children = { newBadge }
			};

			var brandStack = new StackLayout
			{
				BackgroundColor = Color.White,
				Orientation = StackOrientation.Horizontal,
				Spacing = 12,
				Children = { logo, detailsStack, badgeStack }
			};

			var brandFrame = new TappableFrame
			{
				Padding = new Thickness(17, 12, 0, 8),
				BackgroundColor = Color.White,
				CornerRadius = 4,
				HasShadow = false,
				Content = brandStack
			};
			Grid.SetRow(brandFrame, 0);
			// Columns 0 to 2 of the tile grid are Auto and nothing else sits in row 0, so the
			// brand frame in the Star column 3 gets the row's width.
			Grid.SetColumn(brandFrame, 3);
			// Tapping the upper part of a tile runs SelectBrandCommand with the tapped brand as
			// parameter.
			brandFrame.SetBinding(TappableFrame.TappedCommandProperty, new Binding(nameof(SelectBrandCommand), source: this));
			brandFrame.SetBinding(TappableFrame.TappedCommandParameterProperty, ".");

			var separator = new BoxView
			{
				BackgroundColor = Color.FromHex("#E7E4E0"),
				HeightRequest = 1
			};
			Grid.SetRow(separator, 1);
			// A 1-unit line across all four columns, in the tile's fixed 1-unit row, between the
			// brand details and the footer.
			Grid.SetColumnSpan(separator, 4);

			var specialsIcon = new Image
			{
				Margin = new Thickness(5, 0, -6, 0),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = new FontImageSource
				{
					FontFamily = "VelvizaIcons",
					Glyph = "\uE9DE",
					Size = 17,
					Color = FindResource<Color>("TextColorDark")
				}
			};
			specialsIcon.SetBinding(VisualElement.IsVisibleProperty, "HasShowSpecials");

			var specialsLabel = new Label
			{
				Margin = new Thickness(5, 0, 0, 0),
				FontFamily = "SelvelixBold",
				FontSize = 12,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "Show Specials",
				TextColor = FindResource<Color>("TextColorDark"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			// The specials label is enabled according to the item's MarketPlan after conversion by
			// the local converter; it is shown only when HasShowSpecials is true.
			specialsLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("MarketPlan", converter: FindResource<IValueConverter>("marketPlanVisitedOneWayConverter")));
			specialsLabel.SetBinding(VisualElement.IsVisibleProperty, "HasShowSpecials");

			var specialsStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { specialsIcon, specialsLabel }
			};
			Grid.SetColumn(specialsStack, 0);
			Grid.SetColumnSpan(specialsStack, 3);

			var planStatusLabel = new Label
			{
				Margin = new Thickness(5, 0),
				FontFamily = "SelvelixBold",
				FontSize = 12,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				IsEnabled = true,
				Style = FindResource<Style>("BrandTilesLabelStyle"),
				TextTransform = TextTransform.Uppercase,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			planStatusLabel.SetBinding(Label.TextProperty, "MarketPlanStatusText");

			var planStatusSource = new FontImageSource
			{
				FontFamily = "VelvizaIcons",
				Size = 19,
				Color = FindResource<Color>("AppDarkGreen")
			};
			// The plan status icon's glyph is bound per item, so each tile can show a different
			// icon from the same font.
			planStatusSource.SetBinding(FontImageSource.GlyphProperty, "MarketPlanStatusFont");

			var planStatusIcon = new Image
			{
				Margin = new Thickness(5, 0),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = planStatusSource
			};

			var planStatusStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { planStatusLabel, planStatusIcon }
			};
			Grid.SetColumn(planStatusStack, 2);
			Grid.SetColumnSpan(planStatusStack, 2);
			// EnableFooter can hide the plan status while the footer frame itself stays visible
			// under ShowFooter.
			planStatusStack.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(EnableFooter), source: this));

			var footerGrid = new Grid
			{
				Padding = new Thickness(12),
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				},
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star }
				}
			};
			footerGrid.Children.Add(specialsStack);
			footerGrid.Children.Add(planStatusStack);

			var footerFrame = new TappableFrame
			{
				Padding = new Thickness(0),
				CornerRadius = 4,
				HasShadow = false,
				Content = footerGrid
			};
			Grid.SetRow(footerFrame, 2);
			Grid.SetColumn(footerFrame, 0);
			Grid.SetColumnSpan(footerFrame, 4);
			// The footer background is derived from the whole brand item by a converter, so it can
			// follow the item's state.
			footerFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: FindResource<IValueConverter>("visitedBrandToBackgroundColorOneWayConverter")));
			footerFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowFooter", source: this));
			// Tapping the footer runs TogglePlanForBrandCommand with the tapped brand as
			// parameter.
			footerFrame.SetBinding(TappableFrame.TappedCommandProperty, new Binding("TogglePlanForBrandCommand", source: this));
			footerFrame.SetBinding(TappableFrame.TappedCommandParameterProperty, ".");

			var tileGrid = new Grid
			{
				BackgroundColor = Color.White,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = new GridLength(1) },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				RowSpacing = 0
			};
			tileGrid.Children.Add(brandFrame);
			tileGrid.Children.Add(separator);
			tileGrid.Children.Add(footerFrame);

			var card = new PancakeView
			{
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				CornerRadius = new CornerRadius(4),
				Shadow = new DropShadow
				{
					BlurRadius = 4,
					Opacity = 0.1f,
					Offset = new Point(0, 3),
					Color = Color.Black
				},
				Content = tileGrid
			};

			// The outer frame adds padding around the shadowed card, leaving room between tiles
			// and at the right edge for the index column.
			return new Frame
			{
				Padding = new Thickness(12, 0, 20, 8),
				BackgroundColor = Color.White,
				CornerRadius = 0,
				HasShadow = false,
				Content = card
			};
		}

		/// <summary>
		/// Each index row is one group key in a small label. Its height is bound to
		/// JumpListItemHeight, so the rows line up with the row maths in OnTouchEffectAction.
		/// </summary>
		private DataTemplate CreateJumpListItemTemplate ()
		{
			return new DataTemplate (() =>
			{
				var label = new Label
				{
					Margin = new Thickness (0),
					Padding = new Thickness (0),
					BackgroundColor = Color.Transparent,
					FontFamily = "SelvelixBold",
					FontSize = 9,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Color.FromHex ("#323D3B"),
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				// Uses GroupedList as source because the row's own binding context is a group,
				// which has no JumpListItemHeight.
				label.SetBinding (VisualElement.HeightRequestProperty, new Binding ("JumpListItemHeight", source: GroupedList));
				label.SetBinding (Label.TextProperty, "Key");
				return new ViewCell { View = label };
			});
		}
        #endregion
    }
}
