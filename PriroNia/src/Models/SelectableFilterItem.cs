/*
 * A filter option for a list, pairing a display name and a FilterInfo with a selection flag. Each
 * setter skips unchanged values and otherwise raises PropertyChanged with its own property name.
 * Views bound to a collection of these redraw only the row whose state actually changed.
 */
using EvsaVia.OblaDor.Realm;
using PropertyChanged;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PriroNia.Models
{
    public class SelectableFilterItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string displayName;
        public string DisplayName
        {
            get => displayName;
            set
            {
                // Ordinal and case-sensitive: "Red" to "red" counts as a change, and null to null
                // does not.
                if (string.Equals(this.displayName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.displayName = value;
                OnPropertyChanged();
            }
        }

        bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (this.isSelected == value)
                {
                    return;
                }

                this.isSelected = value;
                OnPropertyChanged();
            }
        }

        FilterInfo filter;
        public FilterInfo Filter
        {
            get => filter;
            set
            {
                // object.Equals handles nulls and uses FilterInfo's own equality, so an equal
                // replacement stays silent.
                if (object.Equals(this.filter, value))
                {
                    return;
                }

                this.filter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName supplies the property name when the setters pass none.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
