/*
 * Runs a camera popup that switches between scanning showroom barcodes and taking photos for a
 * buyer visiting a brand at a market. Init takes the mode, buyer market and brand. It then loads
 * that brand's showroom photos whose images still exist on the device and shows the last one as
 * the thumbnail, reloading whenever the showroom service reports a change. A captured photo is
 * saved to the album, appended to the list, and handed back through a callback that stores a
 * showroom photo record and logs the result. A scanned code is parsed into a brand id and query
 * parameters and checked against the buyer's market. A match opens a scan-complete popup; anything
 * else opens a retry alert.
 */
using PriroNia.Common.Constants;
using System;
using System.Linq;
using PriroNia.Events;
using System.Collections.Generic;
using PriroNia.Models;
using Xamarin.Forms;
using PriroNia.Common.Extensions;
using System.Threading;
using Xamarin.Essentials;
using System.Threading.Tasks;
using PriroNia.Extensions;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using System.Web;
using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;
using System.Linq.Expressions;
using System.ComponentModel;
using PriroNia.DataStorage.Events;
using MongoDB.Bson;

namespace PriroNia.PageModels
{
    // Inside the namespace, so that its Command types win over Xamarin.Forms'.
    using MvvmHelpers.Commands;

    public class CameraPageModel : BaseMarketPopupPageModel
    {
		#region Private Fields

		/// <summary>
		/// Album access used here to check that images still exist, load thumbnails and save
		/// captured photos.
		/// </summary>
		private readonly IPhotoAlbumService photoAlbumService;

		#endregion

		#region Public Properties

		/// <summary>
		/// Set false as soon as a barcode is handled. Set true again when a popup is cancelled or
		/// the retry button is tapped. OnCameraModeChangedAsync sets it true only when the new mode
		/// is Scan.
		/// </summary>
		public bool IsScanning
		{
			get { return isScanning; }
			set
			{
				if (isScanning == value)
					return;

				isScanning = value;
				RaisePropertyChanged();
			}
		}
		private bool isScanning;

		public bool IsHelpVisible
		{
			get { return isHelpVisible; }
			set
			{
				if (isHelpVisible == value)
					return;

				isHelpVisible = value;
				RaisePropertyChanged();
			}
		}
		private bool isHelpVisible;

		/// <summary>
		/// Comes from Init and is replaced when a scanned code matches a brand. While it is null,
		/// thumbnail taps do nothing and switching from Scan to Snap opens showroom selection
		/// instead.
		/// </summary>
		public Brand Brand
		{
			get { return brand; }
			private set
			{
				if (Equals(brand, value))
					return;

				brand = value;
				RaisePropertyChanged();
			}
        }
        private Brand brand;

        /// <summary>
        /// Derived in OnCameraModeChangedAsync: Scan gives Barcode, and every other new mode gives
        /// Photo.
        /// </summary>
        public CaptureMode CaptureMode
		{
			get { return captureMode; }
			set
			{
				if (captureMode == value)
					return;

				captureMode = value;
				RaisePropertyChanged();
			}
        }
        private CaptureMode captureMode;


        public CameraMode CameraMode
		{
			get { return cameraMode; }
			set
			{
				if (cameraMode == value)
					return;

				cameraMode = value;
				RaisePropertyChanged();
			}
        }
        private CameraMode cameraMode;


        /// <summary>
        /// Also raises a change for CameraResolution, because that property has no field of its own
        /// and is read from CameraResolutions at this index.
        /// </summary>
        public int CameraResolutionIndex
        {
            get { return brandPhotoResolution; }
            set
            {
                if (brandPhotoResolution == value)

                    return;
                brandPhotoResolution = value;
                RaisePropertyChanged(nameof(CameraResolution));
                RaisePropertyChanged(nameof(CameraResolutionIndex));
            }
        }
        private int brandPhotoResolution;

        /// <summary>
        /// The getter indexes CameraResolutions, so the list must be set and the index in range
        /// before this is read. The setter stores the value's position in the list: with entries A,
        /// B, C, assigning B sets the index to 1.
        /// </summary>
        public CameraResolution CameraResolution
        {
            get { return CameraResolutions[CameraResolutionIndex]; }
            set
            {
                if(Equals(CameraResolution, value))
                    return;

                CameraResolutionIndex = CameraResolutions.IndexOf(value);
                RaisePropertyChanged();
            }
        }

		/// <summary>
		/// Shows either the last showroom photo that exists on the device or the photo just
		/// captured. It is null when the filtered list is empty.
		/// </summary>
		public Photo ThumbnailPhoto
		{
			get { return thumbnailPhoto; }
			set
			{
				if (Equals(thumbnailPhoto, value))
					return;

				thumbnailPhoto = value;
				RaisePropertyChanged();
			}
		}
		private Photo thumbnailPhoto;

		/// <summary>
		/// Replaced as a whole on each load or refresh. Photo capture appends to it with Add, which
		/// does not go through this setter and so raises no change.
		/// </summary>
		public IList<ShowroomPhoto> ShowroomPhotos
		{
			get { return showroomPhotos; }
			set
			{
				if (Equals(ShowroomPhotos, value))
					return;

				showroomPhotos = value;
				RaisePropertyChanged();
			}
		}
		private IList<ShowroomPhoto> showroomPhotos;

        /// <summary>
        /// The constructor's PropertyChanged handler turns any value other than NotBusy into IsBusy
        /// being true.
        /// </summary>
        public BusyMode BusyMode
        {
            get { return busyMode; }
            set
            {
                if (busyMode == value)
                    return;

                busyMode = value;
                RaisePropertyChanged();
            }
        }
        private BusyMode busyMode;


		/// <summary>
		/// Raises CameraResolution as well, since replacing the list changes which entry the
		/// current index points at.
		/// </summary>
		public List<CameraResolution> CameraResolutions
		{
			get { return cameraResolutions; }
			set
			{
				if (Equals(CameraResolutions, value))
					return;

				cameraResolutions = value;
				RaisePropertyChanged(nameof(CameraResolution));
				RaisePropertyChanged();
			}
		}
		private List<CameraResolution> cameraResolutions;

        #endregion

        #region Commands

        /// <summary>
        /// Each command is assigned once in the constructor. These setters raise a change only if a
        /// different instance is assigned.
        /// </summary>
        public AsyncCommand<CameraModeChangedEventArgs> CameraModeChangedCommand
		{
			get { return cameraModeChangedCommand; }
			set
			{
				if (Equals(CameraModeChangedCommand, value))
					return;

				cameraModeChangedCommand = value;
				RaisePropertyChanged();
			}
		}
		private AsyncCommand<CameraModeChangedEventArgs> cameraModeChangedCommand;

		public Command<string> CameraSwipedCommand
		{
			get { return cameraSwipedCommand; }
			set
			{
				if (Equals(CameraSwipedCommand, value))
					return;

				cameraSwipedCommand = value;
				RaisePropertyChanged();
			}
		}
		private Command<string> cameraSwipedCommand;

		public AsyncCommand<PhotoCapturedEventArgs> PhotoCapturedCommand
		{
			get { return photoCapturedCommand; }
			set
			{
				if (Equals(PhotoCapturedCommand, value))
					return;

				photoCapturedCommand = value;
				RaisePropertyChanged();
			}
        }
        private AsyncCommand<PhotoCapturedEventArgs> photoCapturedCommand;

        public AsyncCommand<DetectedBarcodeEventArgs> DetectedBarcodeCommand
        {
            get { return detectedBarcodeCommand; }
            set
            {
                if (Equals(DetectedBarcodeCommand, value))
                    return;

                detectedBarcodeCommand = value;
                RaisePropertyChanged();
            }
        }
        private AsyncCommand<DetectedBarcodeEventArgs> detectedBarcodeCommand;

        public AsyncCommand<Photo> ThumbnailTappedCommand
		{
			get { return thumbnailTappedCommand; }
			set
			{
				if (Equals(ThumbnailTappedCommand, value))
					return;

				thumbnailTappedCommand = value;
				RaisePropertyChanged();
			}
        }
        private AsyncCommand<Photo> thumbnailTappedCommand;

        public AsyncCommand ChangeShowroomTappedCommand
        {
            get { return changeShowroomTappedCommand; }
            set
            {
                if (Equals(changeShowroomTappedCommand, value))
                    return;

                changeShowroomTappedCommand = value;
                RaisePropertyChanged();
            }
        }
        private AsyncCommand changeShowroomTappedCommand;

        public Command ShowHelpTappedCommand
        {
            get { return showHelpTappedCommand; }
            set
            {
                if (Equals(showHelpTappedCommand, value))
                    return;

                showHelpTappedCommand = value;
                RaisePropertyChanged();
            }
        }
        private Command showHelpTappedCommand;

        #endregion

        /// <summary>
        /// Holds one permit, so photo-capture handling runs one capture at a time. A second capture
        /// waits in OnPhotoCapturedAsync until the first releases the permit in its finally block.
        /// </summary>
        public readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);

		private readonly IDataService dataService;
        private readonly ICameraService cameraService;
        private readonly ITimeProfilerService timeProfilerService;
        /// <summary>
        /// Screen name passed to every analytics call made from this page model.
        /// </summary>
        public override string ScreenContext => "camera page";

        #region - Constructor -

        public CameraPageModel(
			IConnectivity connectivityService,
			IPhotoAlbumService photoAlbumService,
			IAppStateManager appStateManager,
			IDataService dataService,
			IExternalLoggingService externalLoggingService,
			IAppServices appServices,
			IUserPreferences userPreferences,
			IAnalyticsService analyticsService,
			ICameraService cameraService,
			IInAppReviewService reviewService,
			IStorageManager storageManager,
            ITimeProfilerService timeProfilerService
		)
			: base(
				  appStateManager,
				  externalLoggingService,
                  connectivityService,
				  appServices,
				  analyticsService,
				  dataService,
                  cameraService,
                  photoAlbumService,
				  userPreferences,
				  reviewService,
				  storageManager
			)
		{
			// The commands only hold delegates to the handlers below. The services those handlers
			// use are assigned a few lines later, before the view can run any command.
			CameraModeChangedCommand = new AsyncCommand<CameraModeChangedEventArgs>(OnCameraModeChangedAsync);
			CameraSwipedCommand = new Command<string>(OnCameraSwipedCommand);
			PhotoCapturedCommand = new AsyncCommand<PhotoCapturedEventArgs>(OnPhotoCapturedAsync);
            DetectedBarcodeCommand = new AsyncCommand<DetectedBarcodeEventArgs>(OnBarcodeDetectedAsync);
			ThumbnailTappedCommand = new AsyncCommand<Photo>(OnThumbnailTappedAsync);
            ChangeShowroomTappedCommand = new AsyncCommand(OnChangeShowroomTappedAsync);
            ShowHelpTappedCommand = new Command(OnShowHelpTappedCommand);

			this.photoAlbumService = photoAlbumService;
			this.dataService = dataService;
			this.cameraService = cameraService;
            this.timeProfilerService = timeProfilerService;

			// Starts with an empty list, so the capture handler's Add has a list even when Init
			// loads no photos because Brand is null.
			ShowroomPhotos = new List<ShowroomPhoto>();

            // Listening to its own change notifications is what keeps IsBusy in step with
            // BusyMode.
            this.PropertyChanged += CameraPageModel_PropertyChanged;

            // Copies the service's resolutions into a new list. The index is still 0 here, so
            // CameraResolution reads the first entry until ViewHasAppeared applies the default.
            CameraResolutions = new List<CameraResolution>(cameraService.AvailableResolutions);
        }

        #endregion

        void CameraPageModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BusyMode))
            {
                this.IsBusy = (BusyMode != BusyMode.NotBusy);
            }
        }

		/// <summary>
		/// Expects an object[] whose element 0 is a CameraMode other than NotSet, element 1 a
		/// BuyerMarket and element 2 a Brand. Elements 1 and 2 are read with "as", so an element of
		/// the wrong type becomes null instead of throwing.
		/// </summary>
		public override void Init(object initData)
		{
			base.Init(initData);

			if (!(initData is object[] args))
			{
				throw new ArgumentException("Missing initData.");
			}

			if (args.Length == 0)
			{
				throw new ArgumentException($"Missing initData object[] at element 0.");
			}

			if (!(args[0] is CameraMode))
			{
				throw new ArgumentException($"Invalid initData object[] at element 0.");
			}

            // The type check above already guarantees element 0 is a CameraMode, so this switch
            // only rejects NotSet.
            switch (args[0])
            {
                case CameraMode mode:
                    if (mode == CameraMode.NotSet)
                    {
                        throw new ArgumentException($"Invalid initData object[] value at element 0.");
                    }

                    break;
            }

			CameraMode = (CameraMode)args[0];
			BuyerMarket = args[1] as BuyerMarket;
			Brand = args[2] as Brand;

			var showroomService = this.dataService.GetShowroomService();
			// The change subscription and the photo load happen only when a brand is known. The
			// handler reads Brand again each time it fires.
			if (Brand != null)
			{
                showroomService.ShowroomPhotosChanged += ShowroomService_ShowroomPhotosChanged;
                // The returned task is not awaited, so Init can finish before the thumbnail is
                // set.
                InitializeShowroomPhotosAsync(showroomService.GetShowroomPhotos(Brand));

			}

			this.AnalyticsService.TrackScreenMarketInfo(ScreenContext, BuyerMarket);
		}

        /// <summary>
        /// The reload is posted to the main thread because it sets bound properties. Brand is read
        /// again inside, so the latest brand is used.
        /// </summary>
        private void ShowroomService_ShowroomPhotosChanged(object sender, ShowroomPhotosChangedEventArgs e)
        {
            if (Brand != null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var showRoomService = dataService.GetShowroomService();
                    InitializeShowroomPhotosAsync(showRoomService.GetShowroomPhotos(Brand));
                });
            }
        }

        /// <summary>
        /// Keeps only entries whose image still exists, then takes the last remaining entry as the
        /// thumbnail. The loop starts at the end and breaks on its first pass. Example: with three
        /// entries of which the first two exist, the second one becomes the thumbnail. When none
        /// exist, the loop never runs, "something" stays false and the thumbnail is cleared.
        /// </summary>
        private async Task InitializeShowroomPhotosAsync(IList<ShowroomPhoto> updatedShowroomPhotosByTimestampAscending)
        {
            ShowroomPhotos = updatedShowroomPhotosByTimestampAscending.Where(
                (sp) => this.photoAlbumService.ImageExists(sp.PhotoUri)).ToList();

            bool something = false;
            for (int i = ShowroomPhotos.Count - 1; i >= 0; i--)
            {
                ThumbnailPhoto = await photoAlbumService.RetrieveThumbnailPhoto(ShowroomPhotos[i].PhotoUri);
                something = true;
                break;
            }

            if (!something)
            {
                ThumbnailPhoto = null;
            }
        }

        /// <summary>
        /// Adds the showroom name to every event built here. The name is "unknown" when no brand is
        /// set.
        /// </summary>
        AnalyticsEvent ConstructAnalyticsEventWithShowroomContext(string eventName)
        {
            var analyticsEvent = new AnalyticsEvent
            {
                ScreenName = ScreenContext,
                EventName = eventName,
                EventProps = new Dictionary<string, object>
                {
                    { "showroom name", GetShowroomName() }
                }
            };

            return analyticsEvent;
        }

        void TrackEventWithShowroomContext(string eventName)
        {
            var analyticsEvent = ConstructAnalyticsEventWithShowroomContext(eventName);
            AnalyticsService.TrackEvent(analyticsEvent);
        }

        string GetShowroomName()
        {
            if (Brand == null)
            {
                return "unknown";
            }
            return Brand.Name;
        }

		#region - Event Handlers/Callbacks -

		/// <summary>
		/// Going from Scan to Snap with no brand closes this popup and opens showroom selection.
		/// CaptureMode and IsScanning are left as they were in that case.
		/// </summary>
		private async Task OnCameraModeChangedAsync(CameraModeChangedEventArgs e)
		{
            if (
                e.OldValue == CameraMode.Scan &&
                e.NewValue == CameraMode.Snap &&
                Brand == null
            )
            {
                await SelectShowroomAsync();
                return;
            }

            CaptureMode = e.NewValue == CameraMode.Scan ? CaptureMode.Barcode : CaptureMode.Photo;
			IsScanning = e.NewValue == CameraMode.Scan;
        }

        /// <summary>
        /// Enum.Parse throws for any string that is not a SwipeDirection name. "Right" selects
        /// Snap, and every other direction selects Scan.
        /// </summary>
        private void OnCameraSwipedCommand(string directionString)
        {
            var direction = (SwipeDirection)Enum.Parse(typeof(SwipeDirection), directionString);
			var newValue = direction == SwipeDirection.Right ? CameraMode.Snap : CameraMode.Scan;

            if (CameraMode == newValue)
                return;

            
            CameraMode = newValue;
        }

        private async Task SelectShowroomAsync()
        {
            // Pop this popup since SelectShowroomPopup pushes a popup as well. Platform View limitation
            await CloseModalButtonTappedCommand.ExecuteAsync();
            // The buyer market is passed on so the selection popup can list showrooms for it.
            // Analytics is recorded only after the push completes.
            await base.CoreMethods.PushPopupPageModel<SelectShowroomPageModel>(BuyerMarket);
            
            AnalyticsService.TrackEvent(ScreenContext, "change showroom");
        }

        /// <summary>
        /// Returns without doing anything when there is no buyer market. The storage check at the
        /// end runs whether or not a photo was saved.
        /// </summary>
        async Task OnPhotoCapturedAsync(PhotoCapturedEventArgs args)
		{
			if (BuyerMarket == null)
			{
				return;
			}
			if (IsStorageSpaceSufficient(StorageDemandType.TakePhoto))
			{
				await SemaphoreSlim.WaitAsync();
                try
                {
                    TrackEventWithShowroomContext("take photo");
                    // This label is passed to the album save together with the showroom and market
                    // name. If CurrentMarketFromDate has no value, .Value throws
                    // InvalidOperationException, and the catch below turns that into the error
                    // alert.
                    var channelSeasonYear = $"{AppStateManager.CurrentMarketChannelName} {AppStateManager.CurrentMarketSeason} {AppStateManager.CurrentMarketFromDate.Value.Year}";
                    var showroomAndMarket = GetShowroomName() + " - " + AppStateManager.CurrentMarketName;

                    // The saved photo becomes the thumbnail at once. Its Identifier and Timestamp
                    // fill the record built next.
                    ThumbnailPhoto = await photoAlbumService.SavePhotoToAlbum(args.ImageData, showroomAndMarket, channelSeasonYear);

                    ShowroomPhoto photoForDb = new ShowroomPhoto
                    {
                        Id = ObjectId.GenerateNewId(),
                        BuyerId = AppStateManager.CurrentSignedInUser.AppUserId,
                        MarketId = Brand.MarketId,
                        PhotoUri = ThumbnailPhoto.Identifier,
                        Timestamp = ThumbnailPhoto.Timestamp,
                        DeviceId = UserPreferences.DeviceId,
                        EphemeralPhotoData = ThumbnailPhoto.ImageBytes
                    };

                    // Adds the record only to the in-memory list. The database record is written
                    // by AddShowroomPhoto through the album service's callback.
                    ShowroomPhotos.Add(photoForDb);

                    photoAlbumService.RetrievePhotoForCloudStorage(ThumbnailPhoto.Identifier, AddShowroomPhoto);
                }
                catch (Exception exc)
                {
                    // The exception is recorded and the user is told the photo failed. The finally
                    // block still releases the permit, so later captures are not blocked.
                    RecordHandleException(exc);
                    await CoreMethods.DisplayAlert("error", "An error occurred while processing the photo.", "OK");
                }
                finally
                {
                    SemaphoreSlim.Release();
                }
            }

			await CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType.TakePhoto);

            // Clears the busy state once storage space has been checked.
            BusyMode = BusyMode.NotBusy;
        }

		/// <summary>
		/// Builds a showroom photo record from the cloud-storage photo and returns whatever
		/// SaveShowroomPhotos returns, or false if anything throws. The properties are collected
		/// step by step so the log holds whatever was gathered before a failure. The finally block
		/// logs either a success event or the exception, then stops the profiler timing. The Id in
		/// the timing note is empty when the record was never built.
		/// </summary>
		bool AddShowroomPhoto(Photo photoForCloudStorage)
        {
            TimeProfileEvent timeProfilerItem = this.timeProfilerService.Start(this.GetType(), nameof(AddShowroomPhoto));

            ShowroomPhoto photoForDb = null;
            Exception exception = null;
            var photoProperties = new Dictionary<string, string>();
            // Size is logged only when the photo reports one.
            if (photoForCloudStorage.ImageSize.HasValue) {
                photoProperties.Add("photoForCloudStorage.ImageSize.Height", photoForCloudStorage.ImageSize.Value.Height.ToString());
                photoProperties.Add("photoForCloudStorage.ImageSize.Width", photoForCloudStorage.ImageSize.Value.Width.ToString());
            }
			try
			{
                photoForDb = new ShowroomPhoto
				{
					Id = ObjectId.GenerateNewId(),
					BuyerId = AppStateManager.CurrentSignedInUser.AppUserId,
					MarketId = Brand.MarketId,
					PhotoUri = photoForCloudStorage.Identifier,
					Timestamp = photoForCloudStorage.Timestamp,
					DeviceId = UserPreferences.DeviceId,
					EphemeralPhotoData = photoForCloudStorage.ImageBytes
				};
                photoProperties.Add("ShowroomPhoto.Id", photoForDb.Id.ToString());
                photoProperties.Add("ShowroomPhoto.BuyerId", photoForDb.BuyerId);
                photoProperties.Add("ShowroomPhoto.MarketId", photoForDb.MarketId.ToString());
                photoProperties.Add("ShowroomPhoto.DeviceId", photoForDb.DeviceId);
                photoProperties.Add("ShowroomPhoto.PhotoUri", photoForDb.PhotoUri);
                photoProperties.Add("ShowroomPhoto.EphemeralDataBytes", photoForDb.EphemeralPhotoData.Length.ToString());

                // Saves a one-element array under the signed-in user, the brand's market and the
                // exhibiting brand id. A null Brand or ShownBy throws here, and the catch turns
                // that into false.
                return dataService.GetShowroomService().SaveShowroomPhotos(AppStateManager.CurrentSignedInUser.AppUserId, Brand.MarketId, Brand.ShownBy.ExhibitorCoreBrandId, new[] { photoForDb });
			}
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
            finally {
                if(exception == null)
                    this.ExternalLoggingService.RecordCustomEvent(ExternalLoggingConstants.ShowroomPhotoAdded, photoProperties);
                else {
                    this.ExternalLoggingService.RecordHandledException(exception, photoProperties);
                }
                timeProfilerService.Stop(timeProfilerItem, $"ID:{photoForDb?.Id} PHOTO: {photoForCloudStorage}");
            }
        }

		/// <summary>
		/// Does nothing, and does not set the busy state, unless a brand, a buyer market and a
		/// tapped photo are all present. Photos are read fresh from the showroom service rather
		/// than from ShowroomPhotos, filtered to images that exist.
		/// </summary>
		private async Task OnThumbnailTappedAsync(Photo thumbnailPhoto)
		{
			if (Brand == null || BuyerMarket == null || thumbnailPhoto == null)
			{
				return;
			}

            BusyMode = BusyMode.LoadingThumbnail;

            var photosOnDevice = dataService.GetShowroomService().GetShowroomPhotos(Brand).Where(
                (sp) => this.photoAlbumService.ImageExists(sp.PhotoUri));

            var args = new PhotoPopupPageArgs
            {
                Exhibitor = Brand,
                BuyerMarket = BuyerMarket,
                NavigatedFrom = NavigationPageType.CameraPage
            };

            // The index counts positions among the on-device photos only. StartingPhotoIndex gets
            // the position whose URI matches the tapped photo, or keeps its default if none
            // matches. Example: URIs a, b, c with c tapped give StartingPhotoIndex 2 and three
            // photos numbered 0 to 2.
            int index = 0;
            foreach (var photo in photosOnDevice)
            {
				if (photo.PhotoUri == thumbnailPhoto.Identifier)
				{
					args.StartingPhotoIndex = index;
				}

                var photoPopupPhoto = new Photo
                (
                    photo.PhotoUri,
                    index
                )
                {
                    Id = photo.Id.ToString(),
                    Notes = photo.Notes
                };

                args.Photos.Add(photoPopupPhoto);

                index++;
            }

            await CoreMethods.PushPopupPageModel<PhotoPopupPageModel>(args);

            AnalyticsService.TrackEvent(ScreenContext, "camera thumbnail tapped");
            BusyMode = BusyMode.NotBusy;
        }

        /// <summary>
        /// Scanning stops first so no further barcodes are handled while popups are open. A null
        /// argument leaves scanning off.
        /// </summary>
        async Task OnBarcodeDetectedAsync(DetectedBarcodeEventArgs arg)
        {
            IsScanning = false;

            if (arg != null)
            {
                string userScanned = arg.Text;

                MarketScanResult scanResult = GetMarketScanResult(userScanned);

                if (scanResult.IsValid)
                {
                    var showroomService = dataService.GetShowroomService();

                    var match = showroomService.GetBrandMarketAndShowroom(scanResult.CoreBrandId, BuyerMarket?.Market.MarketId);
                    // The matched market must equal the buyer's market. An invalid parse, a
                    // different market or an invalid showroom each lead to the same retry alert.
                    if (BuyerMarket != null && match.Market != null && match.Market.MarketId == BuyerMarket.Market.MarketId)
                    {
                        ShowroomInfo info = showroomService.SetRecentShowroom(scanResult, AppStateManager.CurrentSignedInUser.AppUserId);

                        if (info.IsValidShowroom)
                        {
                            var marketBrandShowroomInfo = new MarketBrandShowroomInfo
                            {
                                BuyerMarket = BuyerMarket,
                                Brand = match.Brand,
                                ShowroomInfo = info
                            };
							// Brand is replaced only when the match found one. The popup still
							// receives match.Brand even when it is null.
							if (match.Brand != null)
							{
								Brand = match.Brand;
							}

                            // Closing the popup resumes scanning through OnCanceledPopupCommand.
                            // ResumeCamera switches the camera to Snap.
                            await CoreMethods.PushPopupPageModel<ScanCompletePopupPageModel>
                            (
                                new ScanCompletePopupParams
                                {
                                    initData = marketBrandShowroomInfo,
                                    PopupClosed = OnCanceledPopupCommand,
                                    ResumeCamera = OnResumeCameraCommand
                                }
                            );

                            // Query parameters parsed from the code are sent along with the
                            // analytics event.
                            if (scanResult.QueryParameters != null)
                            {
                                var dictionary = scanResult.QueryParameters.ToDictionary();
                                AnalyticsService.TrackEvent(ScreenContext, "showroom qr with ad scanned", dictionary);
                            }
                        }
                        else
                        {
                            await ShowScanWentWrongAlertAsync(userScanned);
                        }
                    }
                    else
                    {
                        await ShowScanWentWrongAlertAsync(userScanned);
                    }
                }
                else
                {
                    await ShowScanWentWrongAlertAsync(userScanned);
                }
            }
        }

        void OnResumeCameraCommand()
        {
            CameraMode = CameraMode.Snap;
        }

        void OnCanceledPopupCommand()
        {
            IsScanning = true;
        }

        async Task ShowScanWentWrongAlertAsync(string scanResult)
        {
			AnalyticsService.TrackEvent(ScreenContext, "showroom qr not recognized", "qr code", scanResult);

            var popupModel = new PopupParams
            {
                initData = new MessageParams
                {
                    Title = "Something went wrong",
                    Message = "Sorry, we are unable to identify this showroom. Please try scanning the qr code again.",
                    ButtonStartName = "Try Again",
                    ButtonStartCommand = OnTryAgainUnsupportedShowroomCommand
                },
                PopupClosed = OnCanceledPopupCommand
            };

            // Push; we will pop when they they try again, and throw in a canceled popup call
            await CoreMethods.PushPopupPageModel<MessagePopupPageModel>(popupModel);
        }

        /// <summary>
        /// Async void because it is used as a plain button delegate. It pops the alert and then
        /// turns scanning back on.
        /// </summary>
        async void OnTryAgainUnsupportedShowroomCommand()
        {
            await CoreMethods.PopPopupPageModel();
            IsScanning = true;
        }

        /// <summary>
        /// MarketId is filled first, so even rejected codes carry the buyer's market id. Rejected
        /// codes leave CoreBrandId unset. Example: the root URL followed by "B42?src=ad" gives
        /// CoreBrandId "B42" and QueryParameters holding src=ad.
        /// </summary>
        MarketScanResult GetMarketScanResult(string scanResult)
        {
            var result = new MarketScanResult();

            if (BuyerMarket != null)
            {
                result.MarketId = BuyerMarket.MarketId;
            }

            if (string.IsNullOrWhiteSpace(scanResult))
            {
                return result;
            }

            var startingString = WebConstants.MobileAppRootUrl;
            // Only the scanned text is lower-cased, so the match requires the root constant itself
            // to be lower case. The remainder is cut from the original text, so the brand id keeps
            // its case.
            if (!scanResult.ToLower().StartsWith(startingString))
            {
                // This isn't one of our qr codes...
                return result;
            }

            scanResult = scanResult.Substring(startingString.Length);

            if (string.IsNullOrWhiteSpace(scanResult))
            {
                // This isn't one of our qr codes...
                return result;
            }

            // Only the first two pieces are used, so anything after a second '?' is dropped.
            var array = scanResult.Split('?');
            result.CoreBrandId = array[0].Trim();

			if (array.Count() > 1)
			{
				result.QueryParameters = HttpUtility.ParseQueryString(array[1].Trim());
			}

			return result;
        }

        async Task OnChangeShowroomTappedAsync()
        {
            await SelectShowroomAsync();
        }

        void OnShowHelpTappedCommand()
        {
            IsHelpVisible = !IsHelpVisible;
        }
        #endregion

        /// <summary>
        /// Applies the camera's default resolution each time the view appears. It goes through the
        /// CameraResolution setter, so the index becomes that entry's position in
        /// CameraResolutions.
        /// </summary>
        protected override void ViewHasAppeared(object sender, EventArgs e)
        {
            base.ViewHasAppeared(sender, e);

            CameraResolution = this.cameraService.DefaultResolution;
        }
    }
}
