/*
 * Builds the market planner's grouped list of plan items in code and manages the highlight shown
 * while a card is dragged over another. The constructor turns on grouping and installs two
 * templates. One is a dated group header. The other is a swipeable card built by
 * LoadPlanItemTemplate, whose nested brand list uses CreateBrandTemplate. Each card's gesture
 * recognizers forward edit-mode drag, drop, tap, swipe and date actions to commands on the
 * BindingContext of `planItemsCollectionView` or `TheMarketPlannerPage`, passing the item itself
 * as the parameter. The card also calls this view's handlers, which find the card's own
 * "indicator" through a per-card name scope and toggle its IsEnabled. Colors and styles come from
 * the view's resources first, then the application's.
 */
using PriroNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroNia.DataStorage.Models;
using PriroNia.ViewModels;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPlannerView : LifecycleContentView
    {
        /// <summary>
        /// InitializeComponent must run first, because it creates `planItemsCollectionView` from
        /// the XAML; without it the three assignments below would hit a null field. Grouping has to
        /// be on for the group header template to be used, and the item template is a factory, so
        /// every realized row gets its own fresh visual tree.
        /// </summary>
        public MarketPlannerView()
        {
            InitializeComponent();
            planItemsCollectionView.IsGrouped = true;
            planItemsCollectionView.ItemTemplate = new DataTemplate(LoadPlanItemTemplate);
            planItemsCollectionView.GroupHeaderTemplate = CreateScheduleGroupHeaderTemplate();
        }

        /// <summary>
        /// Runs together with the bound ItemDropped command when an item is dropped on this card.
        /// Setting Handled stops Xamarin.Forms from applying its own default drop handling, leaving
        /// the reorder to the command. The highlight is then turned off, just as on DragLeave.
        /// </summary>
        void DropGestureRecognizer_Drop(System.Object sender, Xamarin.Forms.DropEventArgs e)
        {
            e.Handled = true;
            // The sender is the gesture recognizer, and its Parent is the element it is attached
            // to. For the drop recognizer built in LoadPlanItemTemplate, that element is the card
            // grid.
            var parentGrid = (sender as Element)?.Parent as Grid;
            EnableStackLayoutIndicator(parentGrid, false);
        }

        /// <summary>
        /// Disables the sender's parent StackLayout and its Label children when a drag begins. A
        /// parent that is not a StackLayout gives null, and the helper then does nothing.
        /// </summary>
        private void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
        {
            var parentStackLayout = (sender as Element)?.Parent as StackLayout;
            EnableStackLayoutVisibleChildren(parentStackLayout, false);
        }

        /// <summary>
        /// Reverses DragStarting once the drop finishes, whether or not it landed, by enabling the
        /// same StackLayout and its labels again.
        /// </summary>
        private void DragGestureRecognizer_DropCompleted(object sender, DropCompletedEventArgs e)
        {
            var parentStackLayout = (sender as Element)?.Parent as StackLayout;
            EnableStackLayoutVisibleChildren(parentStackLayout, true);
        }

        /// <summary>
        /// Raised repeatedly while a dragged card hovers over this card. It turns the indicator on,
        /// so it stays on until DragLeave or Drop turns it off.
        /// </summary>
        void DropGestureRecognizer_DragOver(System.Object sender, Xamarin.Forms.DragEventArgs e)
        {
            var parentGrid = (sender as Element)?.Parent as Grid;
            EnableStackLayoutIndicator(parentGrid, true);
        }

        /// <summary>
        /// Turns the hover indicator off when the dragged card moves away without dropping.
        /// </summary>
        void DropGestureRecognizer_DragLeave(System.Object sender, Xamarin.Forms.DragEventArgs e)
        {
            var parentGrid = (sender as Element)?.Parent as Grid;
            EnableStackLayoutIndicator(parentGrid, false);
        }

        /// <summary>
        /// Sets IsEnabled on the layout and then on each direct Label child. Children of any other
        /// type, and labels nested more deeply, are left unchanged. A null layout is silently
        /// ignored.
        /// </summary>
        private void EnableStackLayoutVisibleChildren(StackLayout stackLayout, bool isEnabled)
        {
            if (stackLayout != null)
            {
                stackLayout.IsEnabled = isEnabled;
                foreach (var child in stackLayout.Children)
                {
                    if (child is Label)
                    {
                        ((Label)child).IsEnabled = isEnabled;
                    }
                }
            }

        }

        /// <summary>
        /// Only a non-null, enabled card grid is touched, so a card that is itself disabled never
        /// shows the hover indicator.
        /// </summary>
        private void EnableStackLayoutIndicator(Grid parentGrid, bool isEnabled)
        {
            if (parentGrid != null && parentGrid.IsEnabled)
            {
                // FindByName walks up from the grid to the nearest name scope, which is the one
                // LoadPlanItemTemplate attaches to the card's SwipeView. As a result, "indicator"
                // resolves to this card's own BoxView rather than another row's. If the name were
                // not registered, the cast would yield null and the next line would throw.
                var indicator = (BoxView)parentGrid.FindByName("indicator");
                indicator.IsEnabled = isEnabled;
            }

        }

        /// <summary>
        /// The group header is a 32-unit horizontal strip. The date is on the left and a count is
        /// pushed to the right, both bound to the group object.
        /// </summary>
        private DataTemplate CreateScheduleGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    HeightRequest = 32,
                    Orientation = StackOrientation.Horizontal
                };

                // The lookup is tolerant: if "AppDarkGreen" is missing or is not a Color, the
                // header keeps its default background instead of throwing.
                if (TryFindResource("AppDarkGreen", out var headerColor) && headerColor is Color color)
                {
                    header.BackgroundColor = color;
                }

                // When the group's ScheduledDate equals the string "Unscheduled", this trigger
                // replaces the background with a fixed color. Once the value changes away from
                // that string, the trigger restores the color set above.
                var unscheduledTrigger = new DataTrigger(typeof(StackLayout))
                {
                    Binding = new Binding(nameof(GroupedScheduledMarketPlan.ScheduledDate)),
                    Value = "Unscheduled"
                };
                unscheduledTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.FromHex("#FF161616")
                });
                header.Triggers.Add(unscheduledTrigger);

                var dateLabel = new Label
                {
                    Padding = new Thickness(13, 0, 0, 0),
                    FontFamily = "AndmoreBold",
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                dateLabel.SetBinding(Label.TextProperty, nameof(GroupedScheduledMarketPlan.ScheduledDate));
                header.Children.Add(dateLabel);

                var countLabel = new Label
                {
                    Padding = new Thickness(0, 0, 17, 0),
                    FontFamily = "AndmoreBold",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // "Count" is read from the group object and must be an integer for the D format.
                // For example, a group holding 3 items shows "3 Exhibitors".
                countLabel.SetBinding(Label.TextProperty, "Count", stringFormat: "{0:D} Exhibitors");
                header.Children.Add(countLabel);

                return header;
            });
        }

        /// <summary>
        /// Looks in the view's own Resources first and then in the application's. It returns false,
        /// with value set to null, when neither has the key or Application.Current is null. Unlike
        /// GetResource, it never throws for a missing key.
        /// </summary>
        private bool TryFindResource(string key, out object value)
        {
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return true;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Applies the same local-then-application lookup order but has no fallback. A key missing
        /// from both dictionaries makes the application indexer throw, and a stored value of
        /// another type makes the cast throw. It is called while each card is built, so such a
        /// failure happens when rows are realized.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one plan item card per realized row. A SwipeView reveals a red "remove" action on
        /// its right side. The card nests Frame, PancakeView and a six-row grid. Row 0 is the hover
        /// indicator, row 1 the drag handle, row 2 the brand and date button, and row 3 the
        /// location. Row 4 is the star-sized brand list and row 5 the footer. Item bindings use the
        /// row's item as the source. Command bindings point at a named element's BindingContext,
        /// because the row's own BindingContext is the item and not the view model.
        /// </summary>
        private object LoadPlanItemTemplate()
        {
            var swipeView = new SwipeView();

            // swipe to remove
            var removeItem = new SwipeItemView();
            // The path is resolved against `planItemsCollectionView` itself, so
            // BindingContext.ItemSwipedRightCommand is the collection view's context. The "."
            // binding passes the swiped item as the parameter.
            removeItem.SetBinding(SwipeItemView.CommandProperty, new Binding("BindingContext.ItemSwipedRightCommand", source: planItemsCollectionView));
            removeItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));

            var removeStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var removeIcon = new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 18,
                Source = new FontImageSource
                {
                    FontFamily = "BrinoZa",
                    Glyph = "\uE932",
                    Color = Color.White
                }
            };
            Grid.SetRow(removeIcon, 0);
            removeStack.Children.Add(removeIcon);
            var removeLabel = new Label
            {
                Margin = new Thickness(0),
                FontFamily = "SelvelixBold",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                Text = "remove",
                TextColor = Color.White
            };
            Grid.SetRow(removeLabel, 1);
            removeStack.Children.Add(removeLabel);

            // The single star row stretches to the swipe item's height, so the red area fills the
            // space that is revealed.
            var removeGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(8),
                BackgroundColor = Color.Red,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            removeGrid.Children.Add(removeStack);

            var removePancake = new PancakeView
            {
                Margin = new Thickness(0, 12, 12, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Red,
                CornerRadius = new CornerRadius(4),
                Content = removeGrid
            };
            removeItem.Content = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false,
                Content = removePancake
            };
            // Only right items are set, so the remove action appears on that side alone.
            var rightItems = new SwipeItems();
            rightItems.Add(removeItem);
            swipeView.RightItems = rightItems;

            // card
            var frame = new Frame
            {
                Padding = new Thickness(12, 10, 8, 10),
                BackgroundColor = GetResource<Color>("MarketPlannerBackground"),
                CornerRadius = 0,
                HasShadow = false
            };
            var pancake = new PancakeView
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = new CornerRadius(4),
                Border = new Border
                {
                    Thickness = 2,
                    Color = GetResource<Color>("ExtraLightGray")
                }
            };
            // Column 0 takes the remaining width. Column 1 is fixed at 40 units and holds only the
            // drag handle. Rows 0 to 3 and 5 size to their content, while row 4 absorbs any
            // leftover height.
            var grid = new Grid
            {
                Margin = new Thickness(0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0
            };

            // Drops are accepted only while the page's IsInEditMode is true. Each drag event calls
            // both the code-behind handler and a bound command. The handler manages the indicator,
            // and the command receives the item under the pointer through the "." parameter.
            var dropGesture = new DropGestureRecognizer();
            dropGesture.SetBinding(DropGestureRecognizer.AllowDropProperty, new Binding("BindingContext.IsInEditMode", source: TheMarketPlannerPage));
            dropGesture.DragLeave += DropGestureRecognizer_DragLeave;
            dropGesture.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, new Binding("BindingContext.ItemDragLeave", source: planItemsCollectionView));
            dropGesture.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
            dropGesture.DragOver += DropGestureRecognizer_DragOver;
            dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandProperty, new Binding("BindingContext.ItemDraggedOver", source: planItemsCollectionView));
            dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
            dropGesture.Drop += DropGestureRecognizer_Drop;
            dropGesture.SetBinding(DropGestureRecognizer.DropCommandProperty, new Binding("BindingContext.ItemDropped", source: planItemsCollectionView));
            dropGesture.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(dropGesture);

            // Dragging is allowed only while the page's IsInEditMode is true, matching AllowDrop
            // above. DragStarting and DropCompleted call both the code-behind handlers and the
            // bound commands, each receiving this card's item.
            var dragGesture = new DragGestureRecognizer();
            dragGesture.SetBinding(DragGestureRecognizer.CanDragProperty, new Binding("BindingContext.IsInEditMode", source: TheMarketPlannerPage));
            dragGesture.DragStarting += DragGestureRecognizer_DragStarting;
            dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, new Binding("BindingContext.ItemDragStarting", source: planItemsCollectionView));
            dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
            dragGesture.DropCompleted += DragGestureRecognizer_DropCompleted;
            dragGesture.SetBinding(DragGestureRecognizer.DropCompletedCommandProperty, new Binding("BindingContext.ItemDropCompleted", source: planItemsCollectionView));
            dragGesture.SetBinding(DragGestureRecognizer.DropCompletedCommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(dragGesture);

            // A tap anywhere on the card runs the page's PlanItemTappedCommand with this item. The
            // footer has its own recognizer for the visited action.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PlanItemTappedCommand", source: TheMarketPlannerPage));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tapGesture);

            // The indicator starts disabled, and only the drag-over handlers change it. StyleId
            // does not register the name; the NameScope registration at the end of this method is
            // what lets FindByName locate it.
            var indicator = new BoxView
            {
                IsEnabled = false,
                Style = GetResource<Style>("DraggableBoxStyle"),
                StyleId = "indicator"
            };
            Grid.SetRow(indicator, 0);
            Grid.SetColumn(indicator, 0);
            // Spanning both columns makes the indicator cover the card's full width, including the
            // handle column.
            Grid.SetColumnSpan(indicator, 2);
            grid.Children.Add(indicator);

            // drag handle
            var handleStack = new StackLayout
            {
                Margin = new Thickness(0, 8, 16, 0),
                Spacing = 2
            };
            Grid.SetRow(handleStack, 1);
            Grid.SetColumn(handleStack, 1);
            // The handle appears only in edit mode, the same condition that enables dragging and
            // dropping.
            handleStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsInEditMode", source: TheMarketPlannerPage));
            handleStack.Children.Add(new BoxView
            {
                BackgroundColor = GetResource<Color>("AppDarkGreen"),
                HeightRequest = 3
            });
            handleStack.Children.Add(new BoxView
            {
                BackgroundColor = GetResource<Color>("AppDarkGreen"),
                HeightRequest = 3
            });
            grid.Children.Add(handleStack);

            // brand name and date
            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(headerStack, 2);
            Grid.SetColumn(headerStack, 0);
            // This row spans both columns, so the date button aligns with the card's right edge
            // instead of staying inside the 40-unit handle column.
            Grid.SetColumnSpan(headerStack, 2);
            var brandLabel = new Label
            {
                Margin = new Thickness(20, 8, 20, 0),
                FontFamily = "SelvelixBold",
                FontSize = 18,
                Style = GetResource<Style>("DraggableLabelStyle"),
                TextColor = GetResource<Color>("TextColorDark")
            };
            brandLabel.SetBinding(Label.TextProperty, new Binding("BrandName"));
            headerStack.Children.Add(brandLabel);
            // EndAndExpand pushes the button to the right of the horizontal stack, after the brand
            // label. Its command receives the card's item.
            var dateButton = new ImageButton
            {
                Margin = new Thickness(0, 5, 20, 0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                Source = new FontImageSource
                {
                    FontFamily = "BrinoZa",
                    Glyph = "\uE9DA",
                    Color = GetResource<Color>("AppDarkGreen")
                }
            };
            // Like the remove command, this path is resolved against the collection view's
            // BindingContext, not the page's.
            dateButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.SelectDateCommand", source: planItemsCollectionView));
            dateButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            headerStack.Children.Add(dateButton);
            grid.Children.Add(headerStack);

            // location
            var locationStack = new StackLayout
            {
                Margin = new Thickness(20, 0, 0, 12),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Grid.SetRow(locationStack, 3);
            Grid.SetColumn(locationStack, 0);
            Grid.SetColumnSpan(locationStack, 2);
            locationStack.Children.Add(new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 12,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 14,
                Source = new FontImageSource
                {
                    FontFamily = "BrinoZa",
                    Glyph = "\uE91A",
                    Color = GetResource<Color>("AppDarkGreen")
                }
            });
            var locationLabel = new Label
            {
                Margin = new Thickness(4, 0, 0, 0),
                FontFamily = "SelvelixBook",
                FontSize = 12,
                Style = GetResource<Style>("DraggableLabelStyle"),
                TextColor = GetResource<Color>("AppDarkGreen")
            };
            // The location text comes from the item's FormattedLocation and sits beside a small
            // icon image in the same horizontal row.
            locationLabel.SetBinding(Label.TextProperty, new Binding("FormattedLocation"));
            locationStack.Children.Add(locationLabel);
            grid.Children.Add(locationStack);

            // multiple brands
            var brandsGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0
            };
            Grid.SetRow(brandsGrid, 4);
            Grid.SetColumn(brandsGrid, 0);
            Grid.SetColumnSpan(brandsGrid, 2);
            brandsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreMultipleBrandsAvailable"));
            var leftLine = new BoxView
            {
                Margin = new Thickness(10, 0, 0, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                Color = GetResource<Color>("BorderLightGray")
            };
            Grid.SetRow(leftLine, 0);
            Grid.SetColumn(leftLine, 0);
            brandsGrid.Children.Add(leftLine);
            var brandsHeading = new Label
            {
                FontSize = 12,
                TextColor = GetResource<Color>("TextColorSemiDark"),
                TextTransform = TextTransform.Uppercase
            };
            Grid.SetRow(brandsHeading, 0);
            Grid.SetColumn(brandsHeading, 1);
            brandsHeading.SetBinding(Label.TextProperty, new Binding("FormattedMultipleBrandsHeading"));
            brandsGrid.Children.Add(brandsHeading);
            var rightLine = new BoxView
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                Color = GetResource<Color>("BorderLightGray")
            };
            Grid.SetRow(rightLine, 0);
            Grid.SetColumn(rightLine, 2);
            brandsGrid.Children.Add(rightLine);
            var brandsStack = new StackLayout
            {
                Margin = new Thickness(0, 12, 0, 0),
                Spacing = 0
            };
            Grid.SetRow(brandsStack, 1);
            Grid.SetColumn(brandsStack, 0);
            Grid.SetColumnSpan(brandsStack, 3);
            // BindableLayout creates one child per element of the item's BrandsBeingShown, using
            // CreateBrandTemplate. If the collection raises change notifications, the list follows
            // them.
            brandsStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BrandsBeingShown"));
            BindableLayout.SetItemTemplate(brandsStack, CreateBrandTemplate());
            brandsGrid.Children.Add(brandsStack);
            grid.Children.Add(brandsGrid);

            // footer
            var footerGrid = new Grid
            {
                BackgroundColor = GetResource<Color>("BrandTileFooterOnPlanBackground"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 12
            };
            Grid.SetRow(footerGrid, 5);
            Grid.SetColumn(footerGrid, 0);
            Grid.SetColumnSpan(footerGrid, 2);
            // A tap on the footer runs the page's MarkAsVisitedTappedCommand with this item.
            var visitedGesture = new TapGestureRecognizer();
            visitedGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MarkAsVisitedTappedCommand", source: TheMarketPlannerPage));
            visitedGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            footerGrid.GestureRecognizers.Add(visitedGesture);
            var photoCountLabel = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                FontFamily = "SelvelixBook",
                FontSize = 12,
                Style = GetResource<Style>("DraggableLabelStyle"),
                TextColor = GetResource<Color>("TextColorDark"),
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(photoCountLabel, 1);
            Grid.SetColumn(photoCountLabel, 0);
            photoCountLabel.SetBinding(Label.TextProperty, new Binding("FormattedPhotoCount"));
            footerGrid.Children.Add(photoCountLabel);
            var lastVisitedLabel = new Label
            {
                Margin = new Thickness(0, 0, 20, 0),
                FontFamily = "SelvelixBold",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Style = GetResource<Style>("DraggableLabelStyle"),
                TextColor = GetResource<Color>("AppDarkGreen"),
                TextTransform = TextTransform.None,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(lastVisitedLabel, 1);
            Grid.SetColumn(lastVisitedLabel, 1);
            lastVisitedLabel.SetBinding(Label.TextProperty, new Binding("FormattedLastVisited"));
            footerGrid.Children.Add(lastVisitedLabel);
            grid.Children.Add(footerGrid);

            // The content is nested from the inside out: grid, then PancakeView, then Frame, then
            // SwipeView. The SwipeView is the template's root, so it must be the element that
            // carries the name scope.
            pancake.Content = grid;
            frame.Content = pancake;
            swipeView.Content = frame;

            // Each card gets its own NameScope, so "indicator" can be registered once per card
            // without clashing with other rows. The scope makes FindByName from the card grid
            // return this BoxView. Removing this would make EnableStackLayoutIndicator unable to
            // find it.
            var nameScope = new NameScope();
            NameScope.SetNameScope(swipeView, nameScope);
            ((INameScope)nameScope).RegisterName("indicator", indicator);

            return swipeView;
        }

        /// <summary>
        /// Builds the factory for one row of the brand list. Each brand is a bordered white
        /// PancakeView inside a Frame, showing its Name label. Colors are looked up once each time
        /// the factory runs.
        /// </summary>
        private DataTemplate CreateBrandTemplate()
        {
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                var normalBorder = new Border
                {
                    Thickness = 2,
                    Color = LookupColor("ExtraLightGray")
                };

                // The horizontal margins inset the brand tile from the card's edges. The 12-unit
                // bottom margin separates stacked tiles, since the parent stack has zero spacing.
                Xamarin.Forms.PancakeView.PancakeView pancakeView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(14, 0, 14, 12),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 4,
                    Border = normalBorder
                };

                Frame frame = new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 0,
                    HasShadow = false
                };

                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } },
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
                };

                Label brandName = new Label
                {
                    Margin = new Thickness(20, 14, 0, 14),
                    FontFamily = "SelvelixBook",
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = LookupColor("TextColorDark"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(brandName, 0);
                // "Name" is read from each element of BrandsBeingShown, not from the plan item.
                brandName.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(brandName);

                pancakeView.Content = grid;
                frame.Content = pancakeView;

                return frame;
            });

            return dataTemplate;
        }

        /// <summary>
        /// Uses the same local-then-application lookup as GetResource&lt;Color&gt;. A missing key
        /// throws from the application indexer, and a non-Color value throws on the cast.
        /// </summary>
        private Color LookupColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources[key];
        }
    }
}
