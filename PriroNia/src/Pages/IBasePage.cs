using PriroNia.PageModels;

namespace PriroNia.Pages
{
    /// <summary>
    /// A page of the app whose page model is a BasePageModel.
    /// </summary>
    public interface IBasePage
    {
        BasePageModel BasePageModel { get; }
    }
}
