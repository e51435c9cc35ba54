using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// Keeps the style pages ask for, so a page can read it back and restore it when it leaves.
    /// The host draws no status bar, so there is nothing further to tint.
    /// </summary>
    public class StatusBarHelper : IStatusBarHelper
    {
        private StatusBarStyle currentStyle = StatusBarStyle.Dark;

        public void SetStatusBarStyle(StatusBarStyle style)
        {
            currentStyle = style;
        }

        public StatusBarStyle GetCurrentStatusBarStyle()
        {
            return currentStyle;
        }
    }
}
