using System.Windows.Input;
using PriroNia.Collections;
using FreshMvvm;
using PriroNia.DataStorage.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using System.Collections.ObjectModel;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupedBrandsList
    {
        public ICommand SelectBrandCommand { get; set; }
        public object TogglePlanForBrandCommand { get; set; }
        public ObservableCollection<Brand> ItemSource { get; set; }
        public ObservableCollection<ObservableGroupCollection<char, VisitedBrand>> GroupedItems { get; set; }
        public string SearchString { get; set; }
        public string ResultsText { get; set; }
        public bool ShowFooter { get; set; }
        public bool EnableFooter { get; set; }

        /// <summary>
        /// Every bindable property here defaults to TwoWay, so a bound view model receives the
        /// values written back from this view.
        /// </summary>
        public static readonly BindableProperty SelectBrandCommandProperty =
            BindableProperty.Create(nameof(SelectBrandCommand), typeof(ICommand), typeof(VisitedBrand), null, BindingMode.TwoWay);

        public static readonly BindableProperty TogglePlanForBrandCommandProperty =
            BindableProperty.Create(nameof(TogglePlanForBrandCommand), typeof(object), typeof(VisitedBrand), null, BindingMode.TwoWay);

        /// <summary>
        /// OnBrandsPropertyChanged runs whenever this bindable value is replaced with a different
        /// one.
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
        /// One shared colour is used for both divider lines so that they always match.
        /// </summary>
        private static readonly Color DividerColor = Color.FromHex("#D8D8D8");

        private View CreateResultsFooter()
        {
            // The Star, Auto, Star columns keep the label centred at its natural width, while the
            // two divider lines share whatever width is left on either side.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // The left line is inset 22 from the edge and 14 from the label. The right line uses
            // 14 and 27, so the two sides are deliberately not symmetric.
            var leftLine = new BoxView
            {
                Margin = new Thickness(22, 0, 14, 0),
                BackgroundColor = DividerColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(leftLine, 0);
            grid.Children.Add(leftLine);

            // The 5 top and bottom margins give the row its height, because each line requests a
            // height of only 1.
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
            // The label binds to ResultsText on GroupedList rather than on its own BindingContext,
            // so the text follows that property as it changes.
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
        /// This builds an alternative footer that shows no content and only adds empty space after
        /// the last item.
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

            // The transparent box requests a height of 225, and the Auto row adopts that height.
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
    }
}
