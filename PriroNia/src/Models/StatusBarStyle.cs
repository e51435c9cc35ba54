namespace PriroNia.Models
{
	/// <summary>
	/// Dark is zero, so a page that sets no style asks for the dark status bar.
	/// </summary>
	public enum StatusBarStyle
	{
		Dark,
		Light
	}
}
