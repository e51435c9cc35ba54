/*
 * A selectable location row holding a building name and Floor data with a selection flag. Each
 * setter compares against the stored value and raises PropertyChanged only when it differs. Bound
 * checkboxes and labels refresh per item, and repeated assignment of the same value costs nothing.
 */
using EvsaVia.OblaDor.Shared.Realm.Location;
using PropertyChanged;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PriroNia.Models
{
    public class SelectableLocationItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string building;

        public string Building
        {
            get => building;
            set
            {
                // Ordinal comparison: a change in case alone notifies, and setting null over null
                // does not.
                if (string.Equals(this.building, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.building = value;
                OnPropertyChanged();
            }
        }

        Floor floorInformation;

        public Floor FloorInformation
        {
            get => floorInformation;
            set
            {
                // object.Equals is null-safe on both sides and uses Floor's own Equals, so an
                // equal Floor assigned again raises no event.
                if (object.Equals(this.floorInformation, value))
                {
                    return;
                }

                this.floorInformation = value;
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

        /// <summary>
        /// With no argument the compiler fills in the calling setter's name through
        /// CallerMemberName.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
