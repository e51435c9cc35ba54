/*
 * Declares two asynchronous actions: showing showroom details and getting directions.
 */
namespace PriroNia.Interfaces
{
	using System.Threading.Tasks;
	public interface IShowroomPresentationHelper
	{
		Task OnShowroomDetails();
		Task OnGetDirections();
	}
}
