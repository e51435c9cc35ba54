namespace PriroNia.Models
{
	/// <summary>
	/// NoneSelected is zero, so a new group starts with nothing selected.
	/// </summary>
	public enum SelectionState
	{
		NoneSelected,
		SomeSelected,
		AllSelected
	}
}
