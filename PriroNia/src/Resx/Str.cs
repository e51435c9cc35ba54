using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Resx
{
    /// <summary>
    /// {resx:Str TranslationKey='...'}: the app has no string tables, so the text is the key itself.
    /// </summary>
    [ContentProperty(nameof(TranslationKey))]
    public class StrExtension : IMarkupExtension<string>
    {
        public string TranslationKey { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) => TranslationKey;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
