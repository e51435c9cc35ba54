using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PriroNia.Controls.TappableLayouts;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupedBrandsList : ContentView
    {
		public GroupedBrandsList ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Backing BindableProperty for the ListSource property.
		/// </summary>
		/// <remarks>
		/// If this is visible at runtime, just go back and re-add the binding:
		/// <ListView ItemsSource="{Binding Source={x:Reference GroupedList}, Path=ListSource}" />
		/// </remarks>
		public static readonly BindableProperty ListSourceProperty =
			BindableProperty.Create(nameof(ListSource), typeof(IEnumerable<UIModel.VisitedBrand>), typeof(BrandsList), new ObservableCollection<UIModel.VisitedBrand>());

		/// <summary>
		/// The source backing the list.
		/// </summary>
		public IEnumerable<UIModel.VisitedBrand> ListSource
		{
			// Unless ListSource is set, this returns the property's default collection, which is
			// created once and shared by every instance of this view.
			get { return (IEnumerable<UIModel.VisitedBrand>)GetValue(ListSourceProperty); }
			set { SetValue(ListSourceProperty, value); }
		}

		/// <summary>
		/// The command to execute when an item is selected.
		/// </summary>
		public ICommand SelectBrandCommand
		{
			get => (ICommand)GetValue(SelectBrandCommandProperty);
			set => SetValue(SelectBrandCommandProperty, value);
		}

		/// <summary>
		/// The backing BindableProperty for the ItemSelected command.
		/// </summary>
		public static readonly BindableProperty SelectBrandCommandProperty =
			BindableProperty.Create(nameof(SelectBrandCommand), typeof(ICommand), typeof(GroupedBrandsList));


		/// <summary>
		/// Backing BindableProperty for the EnableFooter property.
		/// </summary>
		public static readonly BindableProperty EnableFooterProperty =
			BindableProperty.Create(nameof(EnableFooter), typeof(bool), typeof(GroupedBrandsList));

		/// <summary>
		/// Indicates if the plan status in the footer should be shown.
		/// </summary>
		public bool EnableFooter
		{
			get => (bool)GetValue(EnableFooterProperty);
			set => SetValue(EnableFooterProperty, value);
		}

		/// <summary>
		/// Looks up a resource on this view first, then on the application.
		/// </summary>
		private T FindResource<T>(string key)
		{
			// Local Resources win over application resources, so a page can override a color or
			// converter for this list alone.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			// If neither dictionary has the key, the indexer throws. A value of the wrong type
			// makes the cast throw, so every key used below must exist in one of the two.
			return (T)Application.Current.Resources[key];
		}

		/// <summary>
		/// Builds the tile shown for each visited brand in the list.
		/// </summary>
		private object CreateBrandItem()
		{
			// Each call builds a new, separate view tree. Colors and styles are resolved here at
			// build time, so resource changes made later do not reach tiles that already exist.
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
			// The "Shown by" line is hidden, not emptied, when the item's IsShownBy is false.
			shownByLabel.SetBinding(VisualElement.IsVisibleProperty, "IsShownBy");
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
			// The badge keeps its 35x20 slot only while IsNewToMarket is true. When hidden, the
			// details stack can take the width.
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
			// Column 3 is the only Star column in tileGrid, so the tapped area takes the tile's
			// remaining width after the three Auto columns.
			Grid.SetRow(brandFrame, 0);
			Grid.SetColumn(brandFrame, 3);
			// The binding source is this view, not the item, so one command serves every tile.
			// Line 204 sends the item itself as the parameter.
			brandFrame.SetBinding(TappableFrame.TappedCommandProperty, new Binding(nameof(SelectBrandCommand), source: this));
			brandFrame.SetBinding(TappableFrame.TappedCommandParameterProperty, ".");

			var separator = new BoxView
			{
				BackgroundColor = Color.FromHex("#E7E4E0"),
				HeightRequest = 1
			};
			Grid.SetRow(separator, 1);
			// Row 1 is fixed at height 1. Spanning all four columns draws the line across the full
			// tile width.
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
			// The label is enabled or disabled from the item's MarketPlan through the converter.
			// Its visibility comes only from HasShowSpecials.
			specialsLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("MarketPlan", converter: FindResource<IValueConverter>("marketPlanVisitedOneWayConverter")));
			specialsLabel.SetBinding(VisualElement.IsVisibleProperty, "HasShowSpecials");

			var specialsStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { specialsIcon, specialsLabel }
			};
			// The footer grid has five columns. Specials use columns 0–2 and plan status uses 2–3,
			// so the two share column 2. Column 4 holds nothing.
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
			// The icon's glyph comes from the item's MarketPlanStatusFont, so the status icon
			// changes with the plan state and is not fixed.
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
			// Only the plan status follows EnableFooter. The specials part and the frame itself
			// are controlled by other bindings.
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
			// The whole item goes to the converter, so the footer color can depend on more than
			// one field of the brand.
			footerFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: FindResource<IValueConverter>("visitedBrandToBackgroundColorOneWayConverter")));
			// These footer bindings use this view as their source, not the item. ShowFooter and
			// TogglePlanForBrandCommand are resolved on the view, and the tapped item is passed as
			// the parameter on line 324.
			footerFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowFooter", source: this));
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
			// Children take the row and column set on them earlier, so adding them in this order
			// does not decide their position.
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

			// The outer frame's padding (12 left, 20 right, 8 bottom) spaces the cards apart and
			// leaves room for the card's drop shadow, which is offset 3 down.
			return new Frame
			{
				Padding = new Thickness(12, 0, 20, 8),
				BackgroundColor = Color.White,
				CornerRadius = 0,
				HasShadow = false,
				Content = card
			};
		}
    }
}
