using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Services;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// Keeps the app's photos as JPEG files under the app-data folder, one folder per album inside
    /// its parent folder: Photos/{folderName}/{albumName}/{time}.jpg. A photo's identifier is its
    /// path below Photos, so it stays valid if the app-data folder moves.
    /// </summary>
    public class PhotoAlbumService : PhotoAlbumServiceBase
    {
        private const int FullQualityPercentage = 90;

        protected override Size ThumbnailSize => new Size(256, 256);

        protected override float ThumbnailQuality => 70;

        private static string PhotosFolder => Path.Combine(FileSystem.AppDataDirectory, "Photos");

        public PhotoAlbumService(ITimeProfilerService timeProfilerService) : base(timeProfilerService)
        {
        }

        /// <summary>
        /// The app's own folder needs no permission.
        /// </summary>
        public override Task<bool> Authorize()
        {
            return Task.FromResult(true);
        }

        public override bool ImageExists(string localIdentifier)
        {
            var path = FullPath(localIdentifier);
            return path != null && File.Exists(path);
        }

        /// <summary>
        /// Gives the saved photo back at thumbnail size, ready to show.
        /// </summary>
        public override async Task<Photo> SavePhotoToAlbum(byte[] imageBytes, string albumName, string folderName)
        {
            var folder = Path.Combine(PhotosFolder, SafeName(folderName), SafeName(albumName));
            Directory.CreateDirectory(folder);

            var fileName = $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid().ToString("N").Substring(0, 8)}.jpg";
            await File.WriteAllBytesAsync(Path.Combine(folder, fileName), imageBytes);

            var identifier = string.Join("/", SafeName(folderName), SafeName(albumName), fileName);
            return await RetrieveThumbnailPhoto(identifier);
        }

        /// <summary>
        /// Null when there is no such photo. With a size, a larger image is scaled down to fit in
        /// it, keeping its proportions; bytes that aren't an image are handed back as they are.
        /// </summary>
        public override async Task<Photo> RetrievePhoto(string localIdentifier, Size? size = default,
            float? qualityPercentage = default, PhotoDeliveryMode photoDeliveryMode = PhotoDeliveryMode.Quality)
        {
            if (!ImageExists(localIdentifier))
            {
                return null;
            }

            var bytes = await File.ReadAllBytesAsync(FullPath(localIdentifier));
            var (imageBytes, imageSize) = await Task.Run(() => Scale(bytes, size, qualityPercentage, photoDeliveryMode));

            return new Photo(localIdentifier, imageBytes, imageSize, new Dictionary<string, string>
            {
                { "Album", Path.GetDirectoryName(localIdentifier) },
                { "Bytes", imageBytes.Length.ToString() }
            });
        }

        private static (byte[], Size?) Scale(byte[] bytes, Size? size, float? qualityPercentage, PhotoDeliveryMode photoDeliveryMode)
        {
            using (var encoded = SKData.CreateCopy(bytes))
            using (var codec = SKCodec.Create(encoded))
            using (var bitmap = codec == null ? null : SKBitmap.Decode(codec))
            {
                if (bitmap == null)
                {
                    return (bytes, null);
                }

                double scale = 1;
                if (size.HasValue && size.Value.Width > 0 && size.Value.Height > 0)
                {
                    scale = Math.Min(1, Math.Min(size.Value.Width / bitmap.Width, size.Value.Height / bitmap.Height));
                }

                if (scale == 1 && !qualityPercentage.HasValue)
                {
                    return (bytes, new Size(bitmap.Width, bitmap.Height));
                }

                var info = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
                var sampling = photoDeliveryMode == PhotoDeliveryMode.Speed
                    ? new SKSamplingOptions(SKFilterMode.Linear)
                    : new SKSamplingOptions(SKCubicResampler.Mitchell);

                using (var scaled = bitmap.Resize(info, sampling))
                using (var image = SKImage.FromBitmap(scaled))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, (int)(qualityPercentage ?? FullQualityPercentage)))
                {
                    return (data.ToArray(), new Size(info.Width, info.Height));
                }
            }
        }

        /// <summary>
        /// Null for an identifier that doesn't lie inside the photos folder.
        /// </summary>
        private static string FullPath(string localIdentifier)
        {
            if (string.IsNullOrEmpty(localIdentifier))
            {
                return null;
            }

            var root = Path.GetFullPath(PhotosFolder) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(Path.Combine(root, localIdentifier));
            return path.StartsWith(root, StringComparison.Ordinal) ? path : null;
        }

        private static string SafeName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var safe = new string((name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
            return safe.Length == 0 || safe == "." || safe == ".." ? "Photos" : safe;
        }
    }
}
