/*
 * A XAML markup extension that picks the dark or the light image URL by the app's requested theme.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Resx
{
    /// <summary>
    /// {resx:ImageUrl DarkIconUrl=..., LightIconUrl=...}: the image for the app's current theme.
    /// </summary>
    public class ImageUrlExtension : IMarkupExtension<ImageSource>
    {
        public string DarkIconUrl { get; set; }

        public string LightIconUrl { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider) =>
            Application.Current?.RequestedTheme == OSAppTheme.Dark ? DarkIconUrl : LightIconUrl;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
