/*
 * Shares the size and quality choices for photo retrieval among platform photo album services.
 * Subclasses handle authorization, lookup, retrieval and saving. Thumbnails use the subclass's
 * size and quality with speed delivery. Detail photos use a caller-given size at quality 75.
 * Cloud-storage photos use a size taken from dynamic settings. Initialize supplies those settings
 * after construction; until it runs, cloud-storage photos use the thumbnail size.
 */
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using Xamarin.Forms;

namespace PriroNia.Services
{
    public abstract class PhotoAlbumServiceBase : IPhotoAlbumService
    {
        protected readonly ITimeProfilerService timeProfilerService;

        private IAppDynamicSettingsService appDynamicSettingsService;

        protected abstract Size ThumbnailSize { get; }
        protected abstract float ThumbnailQuality { get; }

        protected PhotoAlbumServiceBase(ITimeProfilerService timeProfilerService)
        {
            this.timeProfilerService = timeProfilerService;
        }

        public void Initialize(IAppDynamicSettingsService appDynamicSettingsService)
        {
            this.appDynamicSettingsService = appDynamicSettingsService;
        }

        public abstract Task<bool> Authorize();

        public abstract bool ImageExists(string localIdentifier);

        /// <summary>
        /// Quality is fixed at 75, and the delivery mode keeps its Quality default.
        /// </summary>
        public Task<Photo> RetrieveDetailPhoto(string localIdentifier, double width, double height)
        {
            return RetrievePhoto(
                localIdentifier,
                new Size(width, height),
                75);
        }

        public abstract Task<Photo> RetrievePhoto(
            string localIdentifier,
            Size? size = default,
            float? qualityPercentage = default,
            PhotoDeliveryMode photoDeliveryMode = PhotoDeliveryMode.Quality);

        /// <summary>
        /// Returns false without calling the handler when no photo comes back; otherwise it returns
        /// the handler's own result.
        /// </summary>
        public async Task<bool> RetrievePhotoForCloudStorage(string localIdentifier, System.Func<Photo, bool> completionHandler)
        {
            // Quality is left null, and the delivery mode keeps its Quality default.
            var photo = await RetrievePhoto(
                localIdentifier,
                GetPhotoSizeForCloudStorage());

            return photo != null && completionHandler(photo);
        }

        private Size? GetPhotoSizeForCloudStorage()
        {
            if (appDynamicSettingsService == null)
            {
                return ThumbnailSize;
            }

            var height = appDynamicSettingsService.PhotoHeightPixelsForWeb;
            var width = appDynamicSettingsService.PhotoWidthPixelsForWeb;

            // A zero height or width yields a null size, which RetrievePhoto receives as its size
            // argument. For example, height 1200 and width 0 gives null, while height 1200 and
            // width 800 gives a Size 800 wide and 1200 tall.
            return height != 0 && width != 0 ? new Size { Height = height, Width = width } : (Size?)null;
        }

        public Task<Photo> RetrieveThumbnailPhoto(string localIdentifier)
        {
            return RetrievePhoto(
                localIdentifier,
                ThumbnailSize,
                ThumbnailQuality,
                PhotoDeliveryMode.Speed);
        }

        public abstract Task<Photo> SavePhotoToAlbum(byte[] imageBytes, string albumName, string folderName);
    }
}
