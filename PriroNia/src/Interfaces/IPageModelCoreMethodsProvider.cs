/*
 * Contract exposing FreshMvvm IPageModelCoreMethods through a read-only CoreMethods property.
 */
using FreshMvvm;

namespace PriroNia.Interfaces
{
	public interface IPageModelCoreMethodsProvider
	{
		 IPageModelCoreMethods CoreMethods { get; }
	}
}
