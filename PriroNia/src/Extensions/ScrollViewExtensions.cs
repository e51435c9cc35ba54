/*
 * Switches scrolling on a ScrollView off and on by placing a DisabledScrollClass in the view's
 * BindingContext. While scrolling is disabled, every Scrolled event snaps the view back to the
 * offset saved when it was disabled. Enabling detaches the handler and restores the original
 * context. The context also acts as the on/off marker, so repeating a call with the same flag does
 * nothing.
 */
using System;
using Xamarin.Forms;

namespace PriroNia.Extensions
{
    public static class ScrollViewExtensions
    {
        public static ScrollView ScrollEnabled(this ScrollView scroll, bool isEnabled)
        {
            var disabledScroll = scroll.BindingContext as DisabledScrollClass;
            if (isEnabled && disabledScroll != null)
            {
                disabledScroll.Dispose();
            }
            if (!isEnabled && disabledScroll == null)
            {
                new DisabledScrollClass(scroll);
            }
            return scroll;
        }

        public class DisabledScrollClass : IDisposable
        {
            private double ScrollX;
            private double ScrollY;
            private object OldContext;
            private ScrollView Parent;

            public DisabledScrollClass(ScrollView parent)
            {
                Parent = parent;
                ScrollX = parent.ScrollX;
                ScrollY = parent.ScrollY;
                OldContext = parent.BindingContext;
                parent.Scrolled += Scrolled;
                // Until Dispose runs, child elements that inherit this context see this object
                // instead of the original.
                parent.BindingContext = this;
            }

            private void Scrolled(object sender, ScrolledEventArgs e)
            {
                (sender as ScrollView)?.ScrollToAsync(ScrollX, ScrollY, false);
            }

            public void Dispose()
            {
                Parent.Scrolled -= Scrolled;
                Parent.BindingContext = OldContext;
            }
        }
    }
}
