namespace PriroNia.Pages
{
    /// <summary>
    /// A navigation container that shows one app page at the top of its stack.
    /// </summary>
    public interface INavigationPage
    {
        IBasePage CurrentPage { get; }
    }
}
