/*
 * Contract for activating and deactivating a given FilterPill.
 */
using PriroNia.Controls.FilterPillSearch;

namespace PriroNia.Interfaces
{
	public interface IFilterPillHandler
	{
		void ActivateFilterPill(FilterPill filterPill);

		void DeActivateFilterPill(FilterPill filterPill);
	}
}
