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

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupedBrandsList : ContentView
    {
        #region Fields
        private int	faz;
        private int fba;

        private bool	isBeingDragged;
        private long	touchId;
        private int		lastIndex;
        #endregion

        #region Properties
        public ICommand SelectBrandCommand
        {
            get => (ICommand)GetValue(SelectBrandCommandProperty);
            set
            {
                // Equal values return early to skip a redundant change notification. The other
                // property setters follow the same rule.
                if (Equals(SelectBrandCommand, value))
                {
                    return;
                }

                SetValue(SelectBrandCommandProperty, value);
                OnPropertyChanged(nameof(SelectBrandCommand));
            }
        }

        public object TogglePlanForBrandCommand
        {
            get => (ICommand)GetValue(TogglePlanForBrandCommandProperty);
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

        public int JumpListHeight
        {
            // This value is held in a plain field rather than a bindable property. It is
            // recomputed on every size change, and the notification lets the XAML layout pick it
            // up.
            get => faz;
            set
            {
                if (faz == value)
                {
                    return;
                }

                faz = value;
                OnPropertyChanged(nameof(JumpListHeight));
            }
        }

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
        public event ListScrolledEventHandler ListScrolled;
        #endregion

        #region Init
        public GroupedBrandsList()
        {
            InitializeComponent();

            JumpList.SizeChanged += On_SizeChanged;
        }
        #endregion

        #region Event Handlers
        private void On_SizeChanged (object sender, EventArgs e)
		{
            // The strip uses 80% of the view height, split into 28 equal slots. For example,
            // Height 500 gives hInc 400 and a slot height of 400 / 28 = 14 (integer division).
            double  hInc = Height * 0.8;
            int     ni   = 28;

            JumpListItemHeight = ((int)hInc / ni);

            // Extra space adds 0.7 per slot, the same gap the touch handler adds to each slot.
            // With 28 slots, (int)19.6 = 19, so the example gives a strip height of 400 + 19 =
            // 419.
            int     of   = (int)(ni * 0.7);
            JumpListHeight = ((int)hInc + of);
        }

        private void On_Scrolled (object sender, ItemsViewScrolledEventArgs args)
		{
            // Raise the event
            ListScrolled?.Invoke(this, args);
        }

        private void OnTouchEffectAction(object sender, TouchTracking.TouchActionEventArgs args)
		{
            switch (args.Type)
            {
                case TouchTracking.TouchActionType.Pressed:
                    // Start dragging on press
                    if (!isBeingDragged)
                    {
                        isBeingDragged = true;

                        touchId = args.Id;

                        // The slot pitch is the item height plus the 0.7 gap, truncated to a group
                        // index. For example, with an item height of 14, Y = 100 gives 100 / 14.7
                        // = 6.8, so group 6.
                        double idx = (args.Location.Y / (JumpListItemHeight + 0.7));
                        lastIndex = (int)idx;

                        // This jumps to the first item of that group without animation, so
                        // dragging tracks the finger at once.
                        BrandsList.ScrollTo(0, (int)idx, ScrollToPosition.Start, false);

                        HapticClick();
                    }
                    break;

                case TouchTracking.TouchActionType.Moved:
                    // If we are already dragging, and the touch event is a match, update the index
                    if (isBeingDragged && (touchId == args.Id))
                    {
                        double idx = (args.Location.Y / (JumpListItemHeight + 0.7));
                        // If this is a new selection
                        if ((int)idx != lastIndex)
                        {
                            lastIndex = (int)idx;

                            BrandsList.ScrollTo(0, (int)idx, ScrollToPosition.Start, false);

                            HapticClick();
                        }
                    }
                    break;

                // Any other action, such as release or cancel, ends the drag whatever its touch
                // id, and clears the strip selection.
                default:
                    isBeingDragged = false;
                    JumpList.SelectedItem = null;
                    break;
            }
        }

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
                        // Brands are keyed by their upper-cased first character, so every name
                        // needs at least one character. All leading digits share the single '#'
                        // key.
                        char    t = char.ToUpper (x.Name [0]);

                        if (char.IsDigit(t))
                            t = '#';

                        return (t);
                    })
                    .Select(x => new ObservableGroupCollection<char, VisitedBrand>(x))
                    .OrderBy(x => x.Key));

            // Move # to the bottom of the arrangement, if we have this group

            ObservableGroupCollection<char, VisitedBrand>   numC  = visibleBrands.FirstOrDefault (x => x.Key == '#');

            if (numC != null)
            {
                // Removing and then adding places the number group last, after all letter groups.
                visibleBrands.Remove(numC);
                visibleBrands.Add (numC);
            }

            // Replace the grouped list with a new one
            list.ResultsText = all.Count.ToString() + " matching brands";

            // A new collection is assigned rather than edited in place, so bindings see one
            // property change.
            list.GroupedItems = new ObservableCollection<ObservableGroupCollection<char, VisitedBrand>>(visibleBrands);

            list.GroupedList.IsVisible = true;
        }
        #endregion
    }
}
