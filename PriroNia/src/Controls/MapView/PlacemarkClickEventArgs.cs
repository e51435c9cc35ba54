/*
 * Carries a clicked placemark's Uid and Title to handlers and commands.
 */
namespace PriroNia.Controls.MapView
{
    using System;
    public class PlacemarkClickEventArgs : EventArgs
    {
        public string Uid { get; set; }
        public string Title { get; set; }
    }
}
