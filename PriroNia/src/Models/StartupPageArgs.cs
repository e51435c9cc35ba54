/*
 * Hands a startup page an async handler typed on StartupResult.
 */
using PriroNia.Common.Helpers;

namespace PriroNia.Models
{
    public class StartupPageArgs
    {
        public AsyncEventHandler<StartupResult> SuccessHandler { get; set; }
    }
}
