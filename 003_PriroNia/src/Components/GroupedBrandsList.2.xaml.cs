using PriroNia.Converters;
using PriroNia.Effects.TouchTrackingEffect.TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using PriroNia.DataStorage.Models;
using PriroNia.Effects;
using PriroNia.Common.Helpers;
using PriroNia.Controls.TappableLayouts;

namespace PriroNia.Components {
    public partial class GroupedBrandsList : ContentView {
        /// <summary>
        /// Builds the view in code; starts hidden with IsVisible false, so the list appears only
        /// after something sets IsVisible true.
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

            var headerLoader = new HeaderTemplateLoader { root = this };
            var headerTemplate = new DataTemplate(headerLoader.LoadDataTemplate);
            headerLoader.parentValues = new object[] { headerTemplate, brandsList, grid, this };
            brandsList.HeaderTemplate = headerTemplate;

            var footerLoader = new FooterTemplateLoader { root = this };
            var footerTemplate = new DataTemplate(footerLoader.LoadDataTemplate);
            footerLoader.parentValues = new object[] { footerTemplate, brandsList, grid, this };
            brandsList.FooterTemplate = footerTemplate;

            var itemLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, brandsList, grid, this };
            brandsList.ItemTemplate = itemTemplate;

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

            var jumpItemLoader = new JumpItemTemplateLoader { root = this };
            var jumpItemTemplate = new DataTemplate(jumpItemLoader.LoadDataTemplate);
            jumpItemLoader.parentValues = new object[] { jumpItemTemplate, jumpList, grid, this };
            jumpList.ItemTemplate = jumpItemTemplate;

            grid.Children.Add(jumpList);

            Content = grid;
        }
    }
}
