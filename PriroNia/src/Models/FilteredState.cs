/*
 * Three-valued filter flag; NotSet is last, so the default zero value is True.
 */
namespace PriroNia.Models
{
	public enum FilteredState
	{
		True,
		False,
		NotSet
	}
}
