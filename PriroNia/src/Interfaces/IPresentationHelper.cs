/*
 * Declares one helper that gives page models app state, connectivity, analytics, data, external
 * logging and user preferences, plus page and popup navigation and alert dialogs, all reached
 * through one object.
 */
namespace PriroNia.Interfaces
{
	using System.Threading.Tasks;
	using PriroNia.Common.Interfaces;
	using PriroNia.DataStorage.Interfaces;

	public interface IPresentationHelper
	{
		IAppStateManager AppStateManager { get; }

		IConnectivity ConnectivityService { get; }

		IAnalyticsService AnalyticsService {get; }

		IDataService DataService { get; }

		IExternalLoggingService ExternalLoggingService { get; }

		IUserPreferences UserPreferences {get; }

		Task PushPopupPageModel<T>(object data = null, bool animate = true) where T : FreshMvvm.FreshBasePageModel;
		Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshMvvm.FreshBasePageModel;

		/// <summary>
		/// Pop the modal popup page that is currently in view
		/// </summary>
		Task ClosePopup();

		Task DisplayAlert(string title, string message, string cancel);
		/// <summary>
		/// The two-button overload returns a bool for the user's choice, while the single-button
		/// form only completes.
		/// </summary>
		Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
	}
}
