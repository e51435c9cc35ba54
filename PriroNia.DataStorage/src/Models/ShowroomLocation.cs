/*
 * Holds a showroom's building, floor and room identifiers as plain settable strings.
 */
namespace PriroNia.DataStorage.Models
{
    public class ShowroomLocation
    {
        public string BuildingId { get; set; }
        public string Floor { get; set; }
        public string RoomId { get; set; }

        public ShowroomLocation()
        {
        }
    }
}
