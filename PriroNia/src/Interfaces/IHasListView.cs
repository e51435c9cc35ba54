using Xamarin.Forms;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// An interface for accessing the underlying <see cref="ListView"/> on the given class.
    /// </summary>
    public interface IHasListView
    {
        /// <summary>
        /// The <see cref="ListView"/> that backs this interface.
        /// </summary>
        ListView ListView { get; }
    }
}
