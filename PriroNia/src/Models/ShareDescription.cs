namespace PriroNia.Models
{
	/// <summary>
	/// The lower-case names are sent as they are (ToString) in the share analytics.
	/// </summary>
	public enum ShareDescription
	{
		twitter,
		facebook,
		pintrest,
		youtube,
		instagram,
		snapchat
	}
}
