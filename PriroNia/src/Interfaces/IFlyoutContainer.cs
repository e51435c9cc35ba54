namespace PriroNia.Interfaces
{
    /// <summary>
    /// This interface defines methods to open/close the flyout view.
    /// Checkout the link below for background on the implementation:
    /// https://www.sharpnado.com/sharp-flyup-flyout-drawer-accoridan-view/
    /// </summary>
    public interface IFlyoutContainer
    {
        /// <summary>
        /// Read-only; change it only through OpenFlyout and CloseFlyout.
        /// </summary>
        bool IsFlyoutOpen { get; }
        void OpenFlyout();
        void CloseFlyout();
    }
}
