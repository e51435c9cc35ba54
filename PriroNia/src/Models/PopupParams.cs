/*
 * Carries arbitrary initial data and a closing action for a popup.
 */
namespace PriroNia.Models
{
    using System;

	public class PopupParams
	{
        public object initData { get; set; }

        public Action PopupClosed { get; set; }
    }
}
