/*
 * Backs a popup for a tapped map placemark. Init copies the brand, showroom and presentation
 * helper out of a PlacemarkSelectionData, and the two bound commands pass their work to that
 * helper. The popup holds no showroom logic of its own, so details and directions do nothing until
 * Init has supplied a non-null helper.
 */
using System;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using MvvmHelpers.Commands;

namespace PriroNia.PageModels
{
    public class PlacemarkPopupPageModel : BasePopupPageModel
    {
        private Brand _brand;

        private Showroom _showroom;

        private IShowroomPresentationHelper _showroomPresentationHelper;

        private AsyncCommand _showroomDetailsCommand;

        private AsyncCommand _directionsCommand;

        public PlacemarkPopupPageModel(IAppStateManager appStateManager, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // Both commands are built once here, before Init runs. They read the helper only when
            // executed, so a helper set later by Init is still used.
            ShowroomDetailsCommand = new AsyncCommand(OnShowroomDetails);
            DirectionsCommand = new AsyncCommand(OnGetDirections);
        }

        /// <summary>
        /// The screen context is the class name itself, so renaming the class changes the value
        /// reported.
        /// </summary>
        public override string ScreenContext => nameof(PlacemarkPopupPageModel);

        public Brand Brand
        {
            get => _brand;
            set
            {
                // Assigning a value equal to the current one raises no change notification; every
                // setter in this class repeats this guard.
                if (Equals(_brand, value))
                {
                    return;
                }

                _brand = value;
                RaisePropertyChanged(nameof(Brand));
            }
        }

        public Showroom Showroom
        {
            get => _showroom;
            set
            {
                if (Equals(_showroom, value))
                {
                    return;
                }

                _showroom = value;
                RaisePropertyChanged(nameof(Showroom));
            }
        }

        public IShowroomPresentationHelper ShowroomPresentationHelper
        {
            get => _showroomPresentationHelper;
            set
            {
                if (Equals(_showroomPresentationHelper, value))
                {
                    return;
                }

                _showroomPresentationHelper = value;
                RaisePropertyChanged(nameof(ShowroomPresentationHelper));
            }
        }

        public AsyncCommand ShowroomDetailsCommand
        {
            get => _showroomDetailsCommand;
            set
            {
                if (Equals(_showroomDetailsCommand, value))
                {
                    return;
                }

                _showroomDetailsCommand = value;
                RaisePropertyChanged(nameof(ShowroomDetailsCommand));
            }
        }

        public AsyncCommand DirectionsCommand
        {
            get => _directionsCommand;
            set
            {
                if (Equals(_directionsCommand, value))
                {
                    return;
                }

                _directionsCommand = value;
                RaisePropertyChanged(nameof(DirectionsCommand));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Any other initData type, including null, leaves Brand, Showroom and the helper
            // unchanged. On a fresh instance they stay null, and both commands then do nothing.
            if (initData is PlacemarkSelectionData data)
            {
                Brand = data.Brand;
                Showroom = data.Showroom;
                ShowroomPresentationHelper = data.ShowroomPresentationHelper;
            }
        }

        public async Task OnShowroomDetails()
        {
            // With no helper the command completes without doing anything rather than throwing.
            if (ShowroomPresentationHelper != null)
            {
                await ShowroomPresentationHelper.OnShowroomDetails();
            }
        }

        public async Task OnGetDirections()
        {
            // Mirrors OnShowroomDetails: the directions request goes to the helper only when Init
            // supplied one.
            if (ShowroomPresentationHelper != null)
            {
                await ShowroomPresentationHelper.OnGetDirections();
            }
        }
    }
}
