using System;
using Xamarin.Essentials;


namespace PriroNia.Common.Events
{
	/// <summary>
	/// Event arguments for notifying of network access changes.
	/// </summary>
	public class NetworkAccessChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are fixed at construction. The availability flag is supplied separately and
		/// is not derived from NetworkAccess here.
		/// </summary>
		public Boolean IsInternetAccessAvailable { get; }
		public NetworkAccess NetworkAccess { get; }

		public NetworkAccessChangedEventArgs(Boolean isInternetAccessAvailable, NetworkAccess networkAccess)
		{
			IsInternetAccessAvailable = isInternetAccessAvailable;
			NetworkAccess = networkAccess;
		}
	}
}
