/*
 * Maps the selection state of a grouped filter collection, holding either location or category
 * items, to one of three glyph characters. One glyph is for NoneSelected, one for AllSelected, and
 * a third for any other state. A null value or any other type gets the NoneSelected glyph.
 */
using System;
using System.Globalization;
using PriroNia.Collections;
using PriroNia.Models;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class FilterGroupSelectionImageOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "\uE9A6";
            }

            // Each closed generic collection type is tested separately, and both branches map
            // SelectionState the same way. Adding a new item type needs its own branch here, or it
            // falls through to the final return.
            if (value is ObservableGroupCollection<string, SelectableLocationItem>)
            {
                var selectedItem = ((ObservableGroupCollection<string, SelectableLocationItem>)value).SelectedState;
                switch (selectedItem)
                {
                    case SelectionState.NoneSelected:
                        return "\uE9A6";
                    case SelectionState.AllSelected:
                        return "\uE9A4";

                }
                // Any SelectionState other than NoneSelected or AllSelected lands here.
                return "\uE9A5";
            }
            else if (value is ObservableGroupCollection<string, SelectableCategory>)
            {
                var selectedItem = ((ObservableGroupCollection<string, SelectableCategory>)value).SelectedState;
                switch (selectedItem)
                {
                    case SelectionState.NoneSelected:
                        return "\uE9A6";
                    case SelectionState.AllSelected:
                        return "\uE9A4";

                }
                return "\uE9A5";
            }
            return "\uE9A6";
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
