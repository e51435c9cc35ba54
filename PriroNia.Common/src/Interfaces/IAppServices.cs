/*
 * Contract for a single platform action that closes the application.
 */
namespace PriroNia.Common.Interfaces
{
    public interface IAppServices
    {
        void CloseApplication();
    }
}
