namespace PriroNia.Interfaces
{
    /// <summary>
    /// Lets code outside the page ask for search focus. IAppStateManager.BrandDirectoryView holds
    /// the instance.
    /// </summary>
    public interface IBrandDirectoryView
    {
		/// <summary>
		/// Mobile devices are truly capricious things, and one of the places this manifests is when trying to set focus
		/// to a <see cref="Xamarin.Forms.Entry"/>, this custom interface essentially hoists that responsibility into the
		/// underlying view which must launch it's soft keyboard (via the <see cref="Xamarin.Forms.Entry.Focus"/>) via
		/// an intercept on the view's OnAppearing event if the underlying platform was not ready to take focus at page
		/// construction time.
		/// </summary>
		void SetFocusToSearchEntry();
    }
}
