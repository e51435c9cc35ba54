/*
 * Keeps a brand's showroom gallery as an observable thumbnail list and the commands that open a
 * photo or the camera. Setup and later change events from the showroom service, and from a
 * background showroom service when one is created, all feed UpdatePhotosAsync. That method
 * rebuilds the list under a semaphore and always ends it with one add-photo placeholder. On
 * Android, changes that arrive while the page is hidden are held back and applied when the page
 * reappears or the photo popup it opened closes. Dispose detaches every event handler this class
 * attaches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ShowroomGalleryPageModel : BaseExhibitorPageModel, IDisposable
    {
        #region Private Member Variables

        /// <summary>
        /// A one-slot semaphore, so only one UpdatePhotosAsync rebuild runs at a time; without it
        /// the Clear and Add calls of overlapping rebuilds could interleave in ThumbnailPhotos.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        private readonly IShowroomService showroomService;
        /// <summary>
        /// Set only when the data service announces a background showroom service, and cleared
        /// after that service's first photo change has been handled.
        /// </summary>
        private IShowroomService backgroundShowroomService;
        private readonly IPhotoAlbumService photoAlbumService;
        /// <summary>
        /// The latest matching change held back while the Android page is hidden; a newer change
        /// replaces it, so only the last photo list is applied.
        /// </summary>
        private ShowroomPhotosChangedEventArgs showroomPhotosAddedEventArgs;
        /// <summary>
        /// Set just before the photo popup is pushed, so OnPageVisibilityChanging can tell that
        /// popup closing apart from other visibility changes.
        /// </summary>
        private bool isBusyNavigating;
        private ObservableCollection<Photo> thumbnailPhotos;
        private AsyncCommand<Photo> photoTappedCommand;
        private AsyncCommand addPhotoTappedCommand;
        private AsyncCommand scanAndSnapTappedCommand;
        private bool isBusyUpdating;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowroomGalleryPageModel"/> class.
        /// </summary>
        public ShowroomGalleryPageModel(IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager)
            : base(appStateManager,
                connectivityService,
                externalLoggingService,
                appServices,
                analyticsService,
                dataService,
                cameraService,
                photoAlbumService,
                userPreferences,
                reviewService,
                storageManager)
        {
            this.photoAlbumService = photoAlbumService;
            this.showroomService = dataService.GetShowroomService();

            ThumbnailPhotos = new ObservableCollection<Photo>();
            PhotoTappedCommand = new AsyncCommand<Photo>(OnPhotoTappedAsync);
            AddPhotoTappedCommand = new AsyncCommand(OnAddPhotoTappedAsync);
            ScanAndSnapTappedCommand = new AsyncCommand(OnScanAndSnapTappedAsync);

            this.showroomService.ShowroomPhotoNoteUpdated += ShowroomService_ShowroomPhotoNoteUpdated;
            this.showroomService.ShowroomPhotosChanged += ShowroomService_ShowroomPhotosChanged;
            DataService.BackgroundServiceCreated += DataService_BackgroundServiceCreated;
        }

        /// <summary>
        /// Any background service that is not an IShowroomService is ignored; a matching one is
        /// subscribed to until its first photo change.
        /// </summary>
        private void DataService_BackgroundServiceCreated(object sender, BackgroundServiceCreatedEventArgs args)
        {
            if (args?.BackgroundService is IShowroomService service)
            {
                backgroundShowroomService = service;
                backgroundShowroomService.ShowroomPhotosChanged += BackgroundShowroomService_ShowroomPhotosAdded;
            }
        }

        #region Properties

        public override string ScreenContext => "showroom gallery page";

        public ObservableCollection<Photo> ThumbnailPhotos
        {
            get => thumbnailPhotos;
            set
            {
                // Each setter returns early on an equal value, so bindings get no change notice
                // unless the value really changed.
                if (Equals(ThumbnailPhotos, value))
                {
                    return;
                }

                thumbnailPhotos = value;
                RaisePropertyChanged(nameof(ThumbnailPhotos));
            }
        }

        public AsyncCommand<Photo> PhotoTappedCommand
        {
            get => photoTappedCommand;
            set
            {
                if (Equals(PhotoTappedCommand, value))
                {
                    return;
                }

                photoTappedCommand = value;
                RaisePropertyChanged(nameof(PhotoTappedCommand));
            }
        }

        public AsyncCommand AddPhotoTappedCommand
        {
            get => addPhotoTappedCommand;
            set
            {
                if (Equals(addPhotoTappedCommand, value))
                {
                    return;
                }

                addPhotoTappedCommand = value;
                RaisePropertyChanged(nameof(AddPhotoTappedCommand));
            }
        }

        public AsyncCommand ScanAndSnapTappedCommand
        {
            get => scanAndSnapTappedCommand;
            set
            {
                if (Equals(scanAndSnapTappedCommand, value))
                {
                    return;
                }

                scanAndSnapTappedCommand = value;
                RaisePropertyChanged(nameof(ScanAndSnapTappedCommand));
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches handlers before disposing the semaphore, so no event can start a rebuild that
        /// waits on a disposed semaphore.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            showroomService.ShowroomPhotoNoteUpdated -= ShowroomService_ShowroomPhotoNoteUpdated;
            showroomService.ShowroomPhotosChanged -= ShowroomService_ShowroomPhotosChanged;
            DataService.BackgroundServiceCreated -= DataService_BackgroundServiceCreated;
            if (backgroundShowroomService != null)
            {
                backgroundShowroomService.ShowroomPhotosChanged -= BackgroundShowroomService_ShowroomPhotosAdded;
                backgroundShowroomService = null;
            }

            semaphoreSlim.Dispose();
        }

        #endregion

        #region PageModel Overrides

        public override void Init(object initData)
        {
            base.Init(initData);

            // The setup task is not awaited, so Init returns before the thumbnails are loaded.
            SetupGallery();
        }

        #endregion

        #region Public Methods

        public async Task SetupGallery(BaseMarketPageNavigationArgs args = null)
        {
            // When args is null the whole test is false, so Brand and BuyerMarket keep the values
            // set by Init; when args is given, both are taken from it, even if they are null.
            if (args != null || (args?.BuyerMarket != null || args?.Brand != null))
            {
                BuyerMarket = args.BuyerMarket;
                Brand = args.Brand;
            }

            // With no showroom visit for the brand, the gallery is left as it is and no
            // placeholder is added.
            var mostRecentShowroomVisit = showroomService.GetMostRecentShowroomVisit(Brand);
            if (mostRecentShowroomVisit == null)
            {
                return;
            }

            await UpdatePhotosAsync(mostRecentShowroomVisit);
        }

        #endregion

        #region Private Methods

        private async Task UpdatePhotosAsync(ShowroomInfo showroomInfo)
        {
            await UpdatePhotosAsync(showroomInfo.ShowroomPhotos);
        }

        private async Task UpdatePhotosAsync(IList<ShowroomPhotoModel> showroomPhotos)
        {
            // The wait comes before setting IsBusyUpdating, so a second caller queues here until
            // the current rebuild finishes.
            await semaphoreSlim.WaitAsync();

            try
            {
                IsBusyUpdating = true;

                // Returns control to the caller and runs the rest as a continuation, giving
                // pending UI work, such as showing the busy state, a chance to run before the list
                // is cleared.
                await Task.Yield();

                ThumbnailPhotos.Clear();
                foreach (var showroomPhoto in showroomPhotos)
                {
                    var thumbnailPhoto = await photoAlbumService.RetrieveThumbnailPhoto(showroomPhoto.PhotoUri);

                    // Photos whose thumbnail can't be retrieved are left out of the gallery; the
                    // kept ones get the showroom record's Id and Notes.
                    if (thumbnailPhoto != null)
                    {
                        thumbnailPhoto.Id = showroomPhoto.Id;
                        thumbnailPhoto.Notes = showroomPhoto.Notes;
                        ThumbnailPhotos.Add(thumbnailPhoto);
                    }
                }

                // The placeholder always comes last, after every Normal photo; an empty input
                // leaves just this one item. OnPhotoTappedAsync depends on this order.
                ThumbnailPhotos.Add(new Photo(PhotoType.AddButton));
            }
            finally
            {
                // The semaphore is released before the busy flag is cleared, so a queued rebuild
                // can already have set the flag again by the time this one clears it.
                semaphoreSlim.Release();
                IsBusyUpdating = false;
            }
        }

        protected override async void ViewIsReappearing()
        {
            base.ViewIsReappearing();

            // Applies a change held back while the page was hidden, then drops it so it is not
            // applied twice.
            if (showroomPhotosAddedEventArgs != null)
            {
                await UpdatePhotosAsync(showroomPhotosAddedEventArgs.Photos);
                showroomPhotosAddedEventArgs = null;
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Arriving back on the page ends any busy state or pending navigation left from
            // before.
            IsBusy = false;
            isBusyNavigating = false;
        }

        protected override void OnPageVisibilityChanging(Type pageModelType, PageVisibilityChangingState visibilityState)
        {
            // Closing the photo popup that this page pushed is treated as this page reappearing,
            // so held-back changes get applied. The flag is cleared first, so one closing triggers
            // this once.
            if (isBusyNavigating
            && pageModelType == typeof(PhotoPopupPageModel)
            && visibilityState == PageVisibilityChangingState.Disappearing)
            {
                isBusyNavigating = false;
                ViewIsReappearing();
            }
        }

        public bool IsBusyUpdating
        {
            get => isBusyUpdating;
            set
            {
                if (isBusyUpdating == value)
                {
                    return;
                }

                isBusyUpdating = value;
                RaisePropertyChanged(nameof(IsBusyUpdating));
            }
        }

        #endregion

        #region Private Event Handlers

        private void BackgroundShowroomService_ShowroomPhotosAdded(object sender, ShowroomPhotosChangedEventArgs e)
        {
            // Runs on the main thread because the handler it calls changes the bound collection.
            // After the first change it unsubscribes and forgets the background service, so later
            // changes from that service are not handled here.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ShowroomService_ShowroomPhotosChanged(sender, e);

                if (backgroundShowroomService != null)
                {
                    backgroundShowroomService.ShowroomPhotosChanged -= BackgroundShowroomService_ShowroomPhotosAdded;
                    backgroundShowroomService = null;
                }
            });
        }

        private async void ShowroomService_ShowroomPhotosChanged(object sender, ShowroomPhotosChangedEventArgs e)
        {
            // Only changes for the current brand's market and core brand are handled; with no
            // Brand, every change is ignored.
            if (Brand != null && e.ExhibitorMarketId == Brand.MarketId && e.ExhibitorCoreBrandId == Brand.ShownBy.ExhibitorCoreBrandId)
            {
                // On Android, a change that arrives after the page has disappeared is stored, not
                // applied at once; on other platforms, or while visible, the list is rebuilt now.
                if (ViewState == PageViewState.HasDisappeared && DeviceInfo.Platform == DevicePlatform.Android)
                {
                    showroomPhotosAddedEventArgs = e;
                }
                else
                {
                    await UpdatePhotosAsync(e.Photos);
                }
            }
        }

        private async void ShowroomService_ShowroomPhotoNoteUpdated(object sender, PhotoNoteUpdatedEventArgs e)
        {
            // A note change reloads the whole latest visit, not just the one photo, so the
            // thumbnails get the saved Notes.
            if (Brand != null && e.MarketId == Brand.MarketId && e.ExhibitorCoreBrandId == Brand.ShownBy.ExhibitorCoreBrandId)
            {
                var mostRecentShowroomVisit = showroomService.GetMostRecentShowroomVisit(Brand);
                if (mostRecentShowroomVisit == null)
                {
                    return;
                }

                await UpdatePhotosAsync(mostRecentShowroomVisit);
            }
        }

        private async Task OnPhotoTappedAsync(Photo tappedPhoto)
        {
            // ReSharper disable once InvertIf
            if (Brand != null && BuyerMarket != null)
            {
                var args = new PhotoPopupPageArgs
                {
                    Exhibitor = Brand,
                    NavigatedFrom = NavigationPageType.ShowroomGalleryPage,
                    BuyerMarket = BuyerMarket
                };

                // Index i is the photo's position in ThumbnailPhotos. Because the placeholder is
                // always last, it equals the position in args.Photos: with three photos plus the
                // placeholder, Count is 4, Photos gets indices 0 to 2, and tapping the second
                // photo gives StartingPhotoIndex 1.
                for (var i = 0; i < ThumbnailPhotos.Count; ++i)
                {
                    var thumbnailPhoto = ThumbnailPhotos[i];

                    if (thumbnailPhoto.Type == PhotoType.Normal)
                    {
                        if (thumbnailPhoto.Identifier == tappedPhoto.Identifier)
                        {
                            args.StartingPhotoIndex = i;
                        }

                        var photo = new Photo(thumbnailPhoto.Identifier, i) {Id = thumbnailPhoto.Id, Notes = thumbnailPhoto.Notes};
                        args.Photos.Add(photo);
                    }
                }

                // Set before the push, so the flag is already up when the popup's visibility
                // changes reach OnPageVisibilityChanging.
                isBusyNavigating = true;
                await CoreMethods.PushPopupPageModel<PhotoPopupPageModel>(args);

                AnalyticsService.TrackEvent(ScreenContext, "photo gallery photo tapped");
            }
        }

        private async Task OnAddPhotoTappedAsync()
        {
            // Add-photo and scan-and-snap both open the camera for the current market and brand,
            // passing null as the middle argument.
            await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, null, Brand);
        }

        private async Task OnScanAndSnapTappedAsync()
        {
            await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, null, Brand);
        }

        #endregion
    }
}
