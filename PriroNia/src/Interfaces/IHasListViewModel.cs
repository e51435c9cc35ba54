namespace PriroNia.Interfaces
{
    /// <summary>
    /// This interface is used to expose the underlying <see cref="IHasListView"/> from within a
    /// <see cref="FreshMvvm.FreshBasePageModel{T}"/>.
    /// This is useful because we do some things on the underlying implementation that is dependent upon
    /// having access to it's <see cref="Xamarin.Forms.ListView"/> that we need to drive outside the normal
    /// Xamarin Forms page lifestyle update mechanism (i.e. setting multiple selected items on a list view).
    /// </summary>
	public interface IHasListViewModel
	{
		/// <summary>
		/// Settable so the page can hand its IHasListView to the page model. The page model has no
		/// other way to reach the ListView.
		/// </summary>
		IHasListView TheListView { get; set; }
	}
}
