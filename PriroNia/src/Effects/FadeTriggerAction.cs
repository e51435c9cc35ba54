/*
 * Trigger action that snaps an element instantly to a starting offset, then fades it to
 * EndingOpacity while sliding it to the ending offset.
 */
using System;
using Xamarin.Forms;

namespace PriroNia.Effects
{
    public class FadeTriggerAction : TriggerAction<VisualElement>
    {
        public double StartingPositionX { get; set; }

        public double StartingPositionY { get; set; }

        public double StartingOpacity { get; set; }

        public double EndingPositionX { get; set; }

        public double EndingPositionY { get; set; }

        public double EndingOpacity { get; set; }

        public uint FadeDuration { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            // A zero-length translation jumps to the start position before any animation begins.
            await sender.TranslateTo(StartingPositionX, StartingPositionY, 0);
            // Not awaited, so the fade runs alongside the slide below; both last FadeDuration
            // milliseconds.
            sender.FadeTo(EndingOpacity, FadeDuration);
            await sender.TranslateTo(EndingPositionX, EndingPositionY, FadeDuration);
        }
    }
}
