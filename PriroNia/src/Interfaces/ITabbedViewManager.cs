/*
 * Declares a tabbed view's settable title and title opacity, plus selecting a tab by index.
 */
namespace PriroNia.Interfaces
{
	using PriroNia.Models;

	public interface ITabbedViewManager
	{
		string Title { get; set; }

		double TitleOpacity { get; set; }

		void SetSelectedTabIndex(TabbedViewIndices index);
	}
}
