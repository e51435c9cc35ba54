/*
 * Chooses whether a map request shows a location or gives directions.
 */
namespace PriroNia.Models
{
	public enum MapRequestAction
	{
		ShowLocation,
		ShowDirections
	}
}
