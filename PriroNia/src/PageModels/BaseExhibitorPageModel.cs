/*
 * Base for pages that show one exhibitor within a market. On top of the market page model, it
 * holds the Brand taken from BaseMarketPageNavigationArgs and exposes it as a bindable property.
 */
using System;

using PriroNia.Exceptions;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Common.Interfaces;
using EvsaVia.OblaDor.Shared.Realm.Brand;

namespace PriroNia.PageModels
{
    public abstract class BaseExhibitorPageModel : BaseMarketPageModel
    {
        private Brand _Brand;

        protected BaseExhibitorPageModel(
           IAppStateManager appStateManager,
           IConnectivity connectivityService,
           IExternalLoggingService externalLoggingService,
           IAppServices appServices,
           IAnalyticsService analyticsService,
           IDataService dataService,
           ICameraService cameraService,
           IPhotoAlbumService photoAlbumService,
           IUserPreferences userPreferences,
           IInAppReviewService reviewService,
           IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
        }

        #region Lifecycle Methods

        /// <summary>
        /// Base Init runs first. Brand is read only from BaseMarketPageNavigationArgs; any other
        /// argument type, or a null Brand, leaves Brand unset on first Init and throws, so derived
        /// pages can rely on Brand once Init returns.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData is BaseMarketPageNavigationArgs baseMarketpageNavigationArgs)
            {
                this.Brand = baseMarketpageNavigationArgs.Brand;
            }

            if (this.Brand is null)
            {
                throw new Exception("no exhibitor set in BaseMarketPageNavigationArgs");
            }
        }

        #endregion

        #region Properties and Commands

        public Brand Brand
        {
            get => this._Brand;
            set
            {
                if (Equals(this._Brand, value))
                {
                    return;
                }

                this._Brand = value;
                this.RaisePropertyChanged(nameof(this.Brand));
            }
        }

        #endregion
    }
}
