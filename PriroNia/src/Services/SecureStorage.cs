/*
 * Keeps sign-in tokens and user ids in the platform secure store through Xamarin.Essentials, with
 * one fixed key per value. Each value has a get and a set that return the library's tasks. All
 * values except the guest id also have a synchronous remove that reports whether a key was
 * removed. Initialize wipes all four keys when user preferences report that they are not yet
 * initialized, so nothing stored before then is returned.
 */
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;

namespace PriroNia.Services
{
    public class SecureStorage : ISecureStorage
    {
        /// <summary>
        /// These key names are what the device actually stores. Renaming one leaves earlier values
        /// unreachable under the new name.
        /// </summary>
        private const string MSALTokenKey = "IDToken";
        private const string ISLTKey = "IdentityServerLoginToken";
        private const string MongoDbUserIdKey = "MongoDbUserId";
        private const string GuestUserIdKey = "GuestUserIdKey";

        private readonly IUserPreferences userPreferences;

        public SecureStorage(IUserPreferences userPreferences)
        {
            this.userPreferences = userPreferences;
        }

        public void Initialize()
        {
            // This method does not set IsInitialized itself, so it clears again on every call
            // until something else sets it.
            if (!userPreferences.IsInitialized)
            {
                Clear();
            }
        }
        private void Clear()
        {
            Xamarin.Essentials.SecureStorage.Remove(MSALTokenKey);
            Xamarin.Essentials.SecureStorage.Remove(ISLTKey);
            Xamarin.Essentials.SecureStorage.Remove(MongoDbUserIdKey);
            Xamarin.Essentials.SecureStorage.Remove(GuestUserIdKey);
        }

        public Task SetMSALToken(string token)
        {
            // Xamarin.Essentials rejects a null value here with an exception.
            return Xamarin.Essentials.SecureStorage.SetAsync(MSALTokenKey, token);
        }

        public Task<string> GetMSALToken()
        {
            // Resolves to null when nothing is stored under the key.
            return Xamarin.Essentials.SecureStorage.GetAsync(MSALTokenKey);
        }

        public bool RemoveMSALToken()
        {
            // Returns true only if a value existed and was removed.
            return Xamarin.Essentials.SecureStorage.Remove(MSALTokenKey);
        }

        public Task SetIdentityServerLoginToken(string token)
        {
            return Xamarin.Essentials.SecureStorage.SetAsync(ISLTKey, token);
        }

        public Task<string> GetIdentityServerLoginToken()
        {
            return Xamarin.Essentials.SecureStorage.GetAsync(ISLTKey);
        }

        public bool RemoveIdentityServerLoginToken()
        {
            return Xamarin.Essentials.SecureStorage.Remove(ISLTKey);
        }

        public Task SetMongoDbUserId(string mongoDbUserId)
        {
            return Xamarin.Essentials.SecureStorage.SetAsync(MongoDbUserIdKey, mongoDbUserId);
        }

        public Task<string> GetMongoDbUserId()
        {
            return Xamarin.Essentials.SecureStorage.GetAsync(MongoDbUserIdKey);
        }

        public bool RemoveMongoDbUserId()
        {
            return Xamarin.Essentials.SecureStorage.Remove(MongoDbUserIdKey);
        }

        public Task SetGuestUserId(string guestUserId)
        {
            return Xamarin.Essentials.SecureStorage.SetAsync(GuestUserIdKey, guestUserId);
        }

        /// <summary>
        /// There is no separate remove for the guest id; only Clear deletes it.
        /// </summary>
        public Task<string> GetGuestUserId()
        {
            return Xamarin.Essentials.SecureStorage.GetAsync(GuestUserIdKey);
        }
    }
}
