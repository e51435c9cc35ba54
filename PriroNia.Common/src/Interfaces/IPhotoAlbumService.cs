/*
 * Contract for storing and reading device photos by local identifier. It is set up with dynamic
 * settings and authorized before saving into named albums and folders. Photos can be fetched at
 * full, detail or thumbnail size, or handed to a callback.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Models;
using Xamarin.Forms;

namespace PriroNia.Common.Interfaces
{
	public interface IPhotoAlbumService
	{
        void Initialize(IAppDynamicSettingsService appDynamicSettingsService);

        Task<bool> Authorize();

        Task<Photo> SavePhotoToAlbum(byte[] imageBytes, string albumName, string folderName);

        /// <summary>
        /// size and qualityPercentage are nullable and default to null, and the delivery mode
        /// defaults to Quality rather than Speed.
        /// </summary>
        Task<Photo> RetrievePhoto(string localIdentifier, Size? size = null, float? qualityPercentage = null, PhotoDeliveryMode photoDeliveryMode = PhotoDeliveryMode.Quality);

        Task<Photo> RetrieveDetailPhoto(string localIdentifier, double width, double height);

        Task<Photo> RetrieveThumbnailPhoto(string localIdentifier);

        Task<bool> RetrievePhotoForCloudStorage(string localIdentifier, Func<Photo, bool> completionHandler);

        bool ImageExists(string localIdentifier);
    }

}
