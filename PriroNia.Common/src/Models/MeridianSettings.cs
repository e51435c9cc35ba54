/*
 * Holds four string settings with no defaults, so each stays null until assigned.
 */
namespace PriroNia.Common.Models
{
    public class MeridianSettings
    {
        public string SiteCode { get; set; }
        public string MeridianLocationID { get; set; }
        public string DefaultMeridianFloorID { get; set; }
        public string MeridianEditorToken { get; set; }
    }
}
