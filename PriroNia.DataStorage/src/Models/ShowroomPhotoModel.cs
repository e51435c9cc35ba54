/*
 * Copies one stored showroom photo into plain display properties, turning its id into a string. A
 * null photo leaves every property at its default: null strings, a default timestamp and false.
 */
using EvsaVia.OblaDor.Realm;
using System;

namespace PriroNia.DataStorage.Models
{
    public class ShowroomPhotoModel
    {
        public string PhotoUri { get; set; }
        public string Notes { get; set; }
        public string Id { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public bool ContainsEphemeralData { get; set; }

        public ShowroomPhotoModel(ShowroomPhoto showroomPhoto)
        {
            if (showroomPhoto != null)
            {
                PhotoUri = showroomPhoto.PhotoUri;
                Notes = showroomPhoto.Notes;
                Id = showroomPhoto.Id.ToString();
                Timestamp = showroomPhoto.Timestamp;
                // True only when ephemeral data is present and holds at least one element.
                ContainsEphemeralData = (showroomPhoto.EphemeralPhotoData != null && showroomPhoto.EphemeralPhotoData.Length > 0);
            }
        }
    }
}
