using PriroNia.Models;

namespace PriroNia.Interfaces
{
	/// <summary>
	/// A service for setting up navigation app links at startup and during running (i.e. non-modal dialog).
	/// </summary>
	public interface IDeepLinkService
	{
		/// <summary>
		/// Checks the <see cref="launchUrl"/> to see if it can be handled (i.e. it is expected/valid url scheme).
		/// </summary>
		/// <param name="launchUrl">The url to check.</param>
		/// <returns><c>True</c> if the url can be handled, or <c>False</c> otherwise.</returns>
		bool IsUrlSchemeSupported(string launchUrl);

		/// <summary>
		/// Translates a valid <see cref="launchUrl"/> into a <see cref="DeepLinkNavigationTarget"/> which can be used
		/// to navigate to that page/market with the values given in the url.
		/// </summary>
		/// <param name="launchUrl">The url to translate, which must have passed through <see cref="IsUrlSchemeSupported"/> first
		/// or we cannot make a reasonable guarantee this will succeed.</param>
		/// <returns>A <see cref="DeepLinkNavigationTarget"/> for navigating to a particular <see cref="IBasePage"/>.</returns>
		DeepLinkNavigationTarget ParseDeepLink(string launchUrl);
	}
}
