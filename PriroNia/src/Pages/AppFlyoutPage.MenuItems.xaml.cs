/*
 * Adds to the partial AppFlyoutPage class a public, settable list of MenuItemModel entries for the
 * page's menu.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using PriroNia.PageModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroNia.Forms.CustomElements;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Helpers;
using PriroNia.Models.MarketsPageItems;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppFlyoutPage : BaseContentPage
    {
        /// <summary>
        /// Stays null until something assigns it, and the setter stores the given list reference as
        /// is.
        /// </summary>
        public List<MenuItemModel> MenuItems { get; set; }

    }
}
