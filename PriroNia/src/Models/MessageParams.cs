/*
 * Bundles title, message texts, an icon glyph and two labelled buttons, each with an Action, for
 * showing a message.
 */
namespace PriroNia.Models
{
	using System;

	public class MessageParams
	{
		public string Title { get; set; }

        public string Message { get; set; }

        public string SubMessage { get; set; }

        public string ExtraInfo { get; set; }

        public string FontIcon { get; set; }

        public string ButtonStartName { get; set; }

        public string ButtonEndName { get; set; }

        public Action ButtonStartCommand { get; set; }

        public Action ButtonEndCommand { get; set; }
    }
}
