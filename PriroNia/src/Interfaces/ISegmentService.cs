/*
 * Declares user-keyed analytics calls that identify a user with traits, track events and record
 * screens, each with a property dictionary.
 */
namespace PriroNia.Interfaces
{
	using System.Collections.Generic;

	public interface ISegmentService
	{
		void Identify(string userId, IDictionary<string, object> traits);
		void Track(string userId, string eventName, IDictionary<string, object> properties);
		void Screen(string userId, string name, string category, IDictionary<string, object> properties);
	}
}
