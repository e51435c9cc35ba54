/*
 * Declares setting the status bar style and reading back the current style.
 */
namespace PriroNia.Interfaces
{
	using PriroNia.Models;

	public interface IStatusBarHelper
	{
		void SetStatusBarStyle(StatusBarStyle style);

		StatusBarStyle GetCurrentStatusBarStyle();
	}
}
