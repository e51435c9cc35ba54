/*
 * Holds the address and title for a seller web view page. The values come from the navigation data
 * passed to Init, and change notifications let the bound page show them. Each setter raises a
 * notification only when the new string differs ordinally from the stored one, so setting the same
 * value again does nothing.
 */
using System;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Helpers;
using PriroNia.DataStorage.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers;
using MvvmHelpers.Commands;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public class SellerWebViewPageModel : BasePageModel
    {
        public override string ScreenContext => "seller web view page";

        private string _URLlink;
        public string URLlink
        {
            get => _URLlink;
            set
            {
                // The comparison is ordinal and case-sensitive, and two nulls count as equal, so
                // assigning null over null raises no notification.
                if (String.Equals(_URLlink, value, StringComparison.Ordinal)) return;
                _URLlink = value;
                RaisePropertyChanged(nameof(URLlink));
            }
        }


        private string _Title;
        public string Title
        {
            get => _Title;
            set
            {
                if (String.Equals(_Title, value, StringComparison.Ordinal)) return;
                _Title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }


        public SellerWebViewPageModel(
            IAppStateManager appStateManager,
            Common.Interfaces.IConnectivity connectivityService,
            Common.Interfaces.IExternalLoggingService externalLoggingService,
            Common.Interfaces.IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            Common.Interfaces.IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager
        ) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The `as` cast gives null when initData is null or of another type, and the early
            // return then leaves URLlink and Title as they were.
            var args = initData as SellerWebViewPageArgs;

            if (args is null)
            {
                return;
            }

            // Assigning through the properties, not the fields, raises the change notifications
            // that update the bound page.
            URLlink = args.URL;
            Title = args.Title;
        }
    }
}
