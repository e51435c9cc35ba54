using System.Threading.Tasks;
using PriroNia.Models;

namespace PriroNia.Interfaces
{
	/// <summary>
	/// An interface for checking whether or not this version of the app version can access the host API and all
	/// other dependencies needed before authentication starts.
	/// </summary>
	public interface IAppCompatibilityChecker
	{
		/// <summary>
		/// Checks whether this version of the app is compatible with the host API.
		/// </summary>
		/// <returns>
		/// A <see cref="Task"/> representing the asynchronous operation that -
		/// upon completion - provides a <see cref="StartupResult"/> with information about any incompatibilities.
		/// </returns>
		Task<StartupResult> Check();

		/// <summary>
		/// The result of a successful compatibility check executed in debug.
		/// </summary>
		StartupResult NoCompatibilityCheckRequired { get; }

		/// <summary>
		/// The result of a failed compatibility check executed with no internet service.
		/// </summary>
		StartupResult NoInternetAccess { get; }
	}
}
