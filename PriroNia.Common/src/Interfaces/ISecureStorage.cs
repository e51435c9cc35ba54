/*
 * Contract for async storage of tokens and user ids. Set and Get are awaited, while removal
 * returns a bool synchronously.
 */
using System.Threading.Tasks;

namespace PriroNia.Common.Interfaces
{
    public interface ISecureStorage
    {
        void Initialize();

        Task SetMSALToken(string token);

        Task<string> GetMSALToken();

        bool RemoveMSALToken();

        Task SetIdentityServerLoginToken(string token);

        Task<string> GetIdentityServerLoginToken();

        bool RemoveIdentityServerLoginToken();

        Task SetMongoDbUserId(string mongoDbUserId);

        Task<string> GetMongoDbUserId();

        bool RemoveMongoDbUserId();

        /// <summary>
        /// The guest user id has a setter and a getter but no removal method, unlike the other
        /// three stored values.
        /// </summary>
        Task SetGuestUserId(string guestUserId);

        Task<string> GetGuestUserId();
    }
}
