/*
 * Shared base for rows in the markets list, giving subclasses a PropertyChanged event and a helper
 * that raises it.
 */
namespace PriroNia.Models.MarketsPageItems
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class BaseBuyerMarketItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called with no argument, CallerMemberName fills in the calling property's name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
