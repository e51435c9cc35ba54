/*
 * Holds the brand list's commands, source and grouped collections, search text and footer flags.
 * ShowFooter and TogglePlanForBrandCommand go through GetValue and SetValue, so bindings can set
 * them; the rest are plain auto-properties that raise no change notification.
 */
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
        /// <summary>
        /// Typed as object, so the stored value comes back uncast.
        /// </summary>
        public object TogglePlanForBrandCommand { get => GetValue(TogglePlanForBrandCommandProperty); set => SetValue(TogglePlanForBrandCommandProperty, value); }
        public ObservableCollection<Brand> ItemSource { get; set; }
        /// <summary>
        /// Groups are keyed by a char and hold VisitedBrand, not the Brand type of ItemSource.
        /// </summary>
        public ObservableCollection<ObservableGroupCollection<char, VisitedBrand>> GroupedItems { get; set; }
        public string SearchString { get; set; }
        public string ResultsText { get; set; }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public bool EnableFooter { get; set; }

    }
}
