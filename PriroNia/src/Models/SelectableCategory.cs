/*
 * A level-3 category row with a display name and a selection flag for binding. Each setter
 * compares first and raises PropertyChanged only on a real change, so toggling IsSelected updates
 * just that row's bound views. The name of the changed property comes from CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;
using EvsaVia.OblaDor.Shared.Realm.Category;
using System;

namespace PriroNia.Models
{
    public class SelectableCategory : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string categoryName;

        public string CategoryName
        {
            get => categoryName;
            set
            {
                // The comparison is ordinal: a case-only rename still notifies, and null to null
                // does not.
                if (string.Equals(this.categoryName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.categoryName = value;
                OnPropertyChanged();
            }
        }

        CategoryLevel3 subCategory;
        
        public CategoryLevel3 SubCategory
        {
            get => subCategory;
            set
            {
                // Object.Equals treats two nulls as equal and otherwise defers to CategoryLevel3's
                // Equals, so reassigning an equal category raises no event.
                if (Object.Equals(this.subCategory, value))
                {
                    return;
                }

                this.subCategory = value;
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
        /// Setters call this with no argument, so the compiler passes the setter's property name.
        /// Renaming a property therefore needs no string edits.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
