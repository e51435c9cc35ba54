/*
 * Shows a row of filter pills built from a bindable string array, and keeps two clear-all buttons
 * visible only while at least one pill is active. Assigning FilterPills fires the
 * bindable-property callback, which rebuilds the Filters collection and binds it to FilterView.
 * Each pill's tap and clear-tap is raised again as this control's own event, carrying both the
 * pill and this control as the handler, so a listener can call ActivateFilterPill or
 * DeActivateFilterPill back. Every path that changes pill activity ends by recomputing the
 * clear-all buttons' visibility.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PriroNia.Interfaces;
using PriroNia.Controls.FilterPillSearch;
using PriroNia.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Controls.FilterPillSearch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchFilter : ContentView , IFilterPillHandler
    {
        public event FilterPillEventHandler Tapped;
        public event FilterPillEventHandler ClearFilterTapped;
        public event EventHandler TextChanged;
        public event EventHandler ClearAllFilters;
        public string[] FilterPills
        {
            get => (string[]) GetValue(FilterPillsProperty);
            set
            {
                // Equals on arrays compares references, so assigning a new array with the same
                // names still rebuilds every pill.
                if (Equals(FilterPills, value))
                {
                    return;
                }
                SetValue(FilterPillsProperty, value);
                OnPropertyChanged(nameof(FilterPills));
            }
        }
        /// <summary>
        /// Changes made through bindings skip the CLR setter but still reach
        /// OnFilterPillsPropertyChanged, which is what rebuilds the pills.
        /// </summary>
        public static BindableProperty FilterPillsProperty = BindableProperty.Create(propertyName: "FilterPills",
                                                                   returnType: typeof(string[]),
                                                                   declaringType: typeof(SearchFilter),
                                                                   defaultValue: default(string[]),
                                                                   propertyChanged: OnFilterPillsPropertyChanged);
        public ICommand ClearAllCommand
        {
            get => (ICommand)GetValue(ClearAllCommandProperty);
            set
            {
                if (Equals(ClearAllCommand, value))
                    return;
                SetValue(ClearAllCommandProperty, value);
                OnPropertyChanged(nameof(ClearAllCommand));
            }
        }
        public static readonly BindableProperty ClearAllCommandProperty =
            BindableProperty.Create(propertyName: nameof(ClearAllCommand),
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(SearchFilter),
                                    defaultValue: default(ICommand),
                                    defaultBindingMode: BindingMode.OneWay);
        public ObservableCollection<FilterPill> Filters = new ObservableCollection<FilterPill>();
        public SearchFilter()
        {
            InitializeComponent();
        }

        public void SetupFilterPills()
        {
            // A new collection replaces the old one instead of being cleared, so the items source
            // must be set again to point FilterView at it.
            Filters = new ObservableCollection<FilterPill>();
            BindableLayout.SetItemsSource(FilterView, Filters);

            // A null array leaves the layout empty; an array such as {"Red", "Blue"} yields two
            // pills in that order, each wired to both handlers.
            if (FilterPills == null) return;
            foreach (var filterName in FilterPills)
            {
                var filter = new FilterPill(filterName);
                filter.Tapped += FilterPillTappedEvent;
                filter.ClearFilterTapped += ClearFilterTappedEvent;
                Filters.Add(filter);
            }
        }

        private void ClearFilterTappedEvent(object sender, EventArgs a)
        {
            // The cast holds because only pills created in SetupFilterPills subscribe to this
            // handler.
            var filter = (FilterPill) sender;
            ClearFilterTapped?.Invoke(this, new FilterPillEventArgs()
            {
                FilterPillHandler = this,
                FilterPill = filter
            });
            
            // Runs after listeners, so a pill that a listener activates or deactivates during the
            // event is counted.
            CheckActiveFilters();
        }

        private void FilterPillTappedEvent(Object sender, EventArgs a)
        {
            var filter = (FilterPill) sender;
            Tapped?.Invoke(this, new FilterPillEventArgs()
            {
                FilterPillHandler = this,
                FilterPill = filter
            });
            
            // Same ordering as the clear handler: listener changes made during Tapped are
            // reflected in the buttons.
            CheckActiveFilters();
        }
        
        public void ActivateFilterPill(FilterPill filterPill)
        {
            filterPill.Active = true;
            CheckActiveFilters();
        }

        public void DeActivateFilterPill(FilterPill filterPill)
        {
            filterPill.Active = false;
            CheckActiveFilters();
        }
        
        /// <summary>
        /// Deactivates every pill without raising ClearFilterTapped for each one; listeners learn
        /// of it only through ClearAllFilters, which passes the button's sender and args through
        /// unchanged.
        /// </summary>
        private void ClearAllFiltersCommand(object sender, EventArgs args)
        {
            foreach (var filter in Filters)
            {
                filter.Active = false;
            }
            ClearAllButtonStart.IsVisible = false;
            ClearAllButtonEnd.IsVisible = false;
            ClearAllFilters?.Invoke(sender, args);
        }
        
        private void CheckActiveFilters()
        {
            // With pills Red inactive and Blue active, Any returns true and both buttons show;
            // with none active, both hide.
            ClearAllButtonStart.IsVisible = Filters.Any((x) => x.Active);
            ClearAllButtonEnd.IsVisible = ClearAllButtonStart.IsVisible;
        }
        
        static void OnFilterPillsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bindable as SearchFilter) is var control)
            {
                control.SetupFilterPills();
            }
        }
    }
}
