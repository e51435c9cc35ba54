/*
 * Backs a modal popup that pages through one brand's photos and lets the user edit a photo's
 * notes, delete or share it, or jump to the showroom gallery. Init fills Photos from
 * PhotoPopupPageArgs and either selects the first photo or publishes a starting index for the
 * view. After that, ScrolledCommand drives CurrentPhotoIndex. Each change of index refreshes the
 * note text and asks for the current photo and up to two neighbours on each side. Those requests
 * run in the background and replace placeholder entries in Photos on the main thread, while a
 * locked dictionary of pending requests keeps any photo from being asked for twice at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Pages;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    /// <summary>
    /// Popup page model built on BaseMarketPopupPageModel, which supplies the shared services,
    /// ScreenWidth, BuyerMarket, IsBusy and the close commands used here.
    /// </summary>
    public class PhotoPopupPageModel : BaseMarketPopupPageModel
    {
        /// <summary>
        /// How many photos on each side of the current one are requested ahead of time. With the
        /// current photo at column 5, it requests 3, 4, 6 and 7.
        /// </summary>
        private const int NumberOfNextAndPreviousPhotosToPreload = 2;

        /// <summary>
        /// Guards photoRetrieversByIdentifier. LoadPhoto reads and adds to that dictionary, and
        /// main-thread callbacks in RetrievePhotoAsync remove from it.
        /// </summary>
        private readonly object photoRetrieversLockObject = new object();
        private readonly IShowroomService showroomService;

        private INotesEditor notesEditor;
        /// <summary>
        /// Snapshot of the current photo's notes taken when editing begins; HaveNotesChanged
        /// compares EditedPhotoNotes against it.
        /// </summary>
        private string originalPhotoNotes;
        /// <summary>
        /// Page the popup was opened from; OnShowGalleryCommandAsync checks it to decide whether an
        /// extra modal must be closed.
        /// </summary>
        private NavigationPageType? navigatedFrom;
        /// <summary>
        /// Set on the first Init call so later Init calls on the same instance return early.
        /// </summary>
        private bool initialized;
        private string title;
        private Brand brand;
        private ObservableCollection<Photo> photos;
        /// <summary>
        /// Pending detail retrievals keyed by Photo.Identifier. An entry exists from the moment
        /// LoadPhoto starts a request until that request finishes or fails.
        /// </summary>
        private readonly Dictionary<string, Task> photoRetrieversByIdentifier;
        private int? currentPhotoIndex;
        private bool shouldShowTitleSection;
        private bool shouldShowEditNoteSection;
        private bool shouldShowAddNoteSection;
        private bool shouldShowEditingControlsSection;
        private bool shouldShowMoveCommand;
        private bool shouldShowShareCommand;
        private MvvmHelpers.Commands.Command beginEditingNotesCommand;
        private MvvmHelpers.Commands.Command cancelEditNotesCommand;
        private MvvmHelpers.Commands.Command editNotesDoneCommand;
        private MvvmHelpers.Commands.Command deletePhotoCommand;
        private MvvmHelpers.Commands.AsyncCommand sharePhotoCommand;
        private MvvmHelpers.Commands.AsyncCommand showGalleryCommand;
        private MvvmHelpers.Commands.Command<ItemsViewScrolledEventArgs> scrolledCommand;
        private string editedPhotoNotes;
        /// <summary>
        /// Text shown for the current photo's note. It falls back to the "Add note" prompt when the
        /// note is blank.
        /// </summary>
        private string currentPhotoNotes;
        /// <summary>
        /// Starting index handed to the view when Init does not select the first photo itself.
        /// </summary>
        private int initialPhotoIndex;

        /// <summary>
        /// ScreenWidth plus a platform-dependent extra: 3 on Android and 2 otherwise. Any platform
        /// other than Android gets the iOS value.
        /// </summary>
        public double PlatformSpecificScreenWidth => Device.RuntimePlatform == Device.Android ? this.ScreenWidthAndroid : this.ScreenWidthIos;

        private double ScreenWidthIos => this.ScreenWidth + 2;

        private double ScreenWidthAndroid => this.ScreenWidth + 3;

        public string Title
        {
            get => this.title;

            private set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.RaisePropertyChanged(nameof(Title));
            }
        }

        public Brand Brand
        {
            get => this.brand;
            set
            {
                if (Equals(this.brand, value))
                {
                    return;
                }

                this.brand = value;
                this.RaisePropertyChanged(nameof(Brand));
            }
        }

        /// <summary>
        /// The setter also raises CurrentPhoto, because CurrentPhoto is read through this
        /// collection. The collection is replaced only in the constructor; Init clears and refills
        /// it in place.
        /// </summary>
        public ObservableCollection<Photo> Photos
        {
            get => this.photos;
            private set
            {
                if (Equals(this.Photos, value))
                {
                    return;
                }

                this.photos = value;
                this.RaisePropertyChanged(nameof(CurrentPhoto));
                this.RaisePropertyChanged(nameof(Photos));
            }
        }

        /// <summary>
        /// Null when no index is selected. Otherwise it is the element at that position, which may
        /// still be a placeholder of type PhotoType.Empty until its retrieval completes.
        /// </summary>
        public Photo CurrentPhoto => this.currentPhotoIndex.HasValue ? this.Photos[this.currentPhotoIndex.Value] : null;

        public int? CurrentPhotoIndex
        {
            get => this.currentPhotoIndex;
            set
            {
                // Re-setting the same index does nothing, so repeated scroll events for the same
                // item start no new loads.
                if (Nullable.Equals(this.CurrentPhotoIndex, value))
                {
                    return;
                }

                if (value.HasValue && !value.Equals(this.currentPhotoIndex))
                {
                    // Valid values run from 0 to Photos.Count - 1. With 5 photos, setting 5 throws
                    // before the field changes.
                    if (value < 0 || value >= this.Photos.Count)
                    {
                        throw new IndexOutOfRangeException($"CurrentPhotoIndex must be between zero and the size of the Photos collection (currently {this.Photos.Count})");
                    }

                    this.currentPhotoIndex = value;

                    // Each photo's Column must equal its position in Photos. RetrievePhotoAsync
                    // depends on the same rule when it writes a loaded photo back at photo.Column.
                    if (value.HasValue && this.CurrentPhoto != null && this.CurrentPhoto.Column != this.currentPhotoIndex.Value)
                    {
                        throw new ArgumentException($"Unexpected scenario: Photo at new index {this.currentPhotoIndex} has a different column value: {this.CurrentPhoto.Column}");
                    }

                    // The note text is refreshed first, and the current photo is requested before
                    // its neighbours so its retrieval starts first.
                    this.SetCurrentPhotoNotes(this.CurrentPhoto);
                    this.LoadPhoto(this.CurrentPhoto);

                    if (this.CurrentPhoto != null)
                    {
                        // Neighbours are requested nearest first and only within bounds. For
                        // column 1 of 4 photos, i = 0 loads 0 and 2, and i = 1 skips -1 and loads
                        // 3.
                        for (int i = 0; i < NumberOfNextAndPreviousPhotosToPreload; i++)
                        {
                            if (0 <= this.CurrentPhoto.Column - 1 - i)
                            {
                                this.LoadPhoto(this.Photos[this.CurrentPhoto.Column - 1 - i]);
                            }

                            if (this.CurrentPhoto.Column + 1 + i < this.Photos.Count)
                            {
                                this.LoadPhoto(this.Photos[this.CurrentPhoto.Column + 1 + i]);
                            }
                        }
                    }
                }

                this.RaisePropertyChanged(nameof(CurrentPhotoIndex));
            }
        }

        /// <summary>
        /// Only placeholders (PhotoType.Empty) trigger a request; null or already loaded photos are
        /// ignored. The ContainsKey check under the lock stops a second request for an identifier
        /// that is still pending. RetrievePhotoAsync runs synchronously up to its first await while
        /// the lock is held.
        /// </summary>
        private void LoadPhoto(Photo photo)
        {
            if (photo != null && photo.Type == PhotoType.Empty)
            {
                lock (this.photoRetrieversLockObject)
                {
                    if (!this.photoRetrieversByIdentifier.ContainsKey(photo.Identifier))
                    {
                        this.photoRetrieversByIdentifier.Add(photo.Identifier, this.RetrievePhotoAsync(photo));
                    }
                }
            }
        }

        private async Task RetrievePhotoAsync(Photo emptyPhoto)
        {
            // The detail image is requested at 1.5 times the screen width wide and one screen
            // width high. A ScreenWidth of 400 asks for 600 by 400.
            double detailWidth = this.ScreenWidth * 3 / 2.0;
            double detailHeight = this.ScreenWidth;

            Photo retrievedPhoto;
            try
            {
                retrievedPhoto = await this.photoAlbumService.RetrieveDetailPhoto(emptyPhoto.Identifier, detailWidth, detailHeight);
            }
            catch (Exception ex)
            {
                // On failure the exception is recorded, nothing in Photos changes, and the
                // placeholder stays in place.
                this.RecordHandleException(ex);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    lock (this.photoRetrieversLockObject)
                    {
                        this.photoRetrieversByIdentifier.Remove(emptyPhoto.Identifier);
                    }
                });
                return;
            }
            // The write into Photos runs on the main thread, so the collection's change
            // notifications are raised there.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Id, Column and Notes are taken from the placeholder as it is at this moment. A
                // note saved on the placeholder while the retrieval was pending therefore carries
                // over to the loaded photo.
                retrievedPhoto.Id = emptyPhoto.Id;
                retrievedPhoto.Column = emptyPhoto.Column;
                retrievedPhoto.Notes = emptyPhoto.Notes;
                // The placeholder is replaced at its own column, so the list keeps the
                // position-equals-Column rule.
                this.Photos[emptyPhoto.Column] = retrievedPhoto;

                // The entry is removed after a successful load. If RetrieveDetailPhoto throws,
                // the entry is removed above, so later calls to LoadPhoto can ask for that
                // photo again.
                lock (this.photoRetrieversLockObject)
                {
                    if (this.photoRetrieversByIdentifier.ContainsKey(emptyPhoto.Identifier))
                    {
                        this.photoRetrieversByIdentifier.Remove(emptyPhoto.Identifier);
                    }
                }
            });
        }

        /// <summary>
        /// Works out the displayed note for a photo. A null photo or a blank or whitespace-only
        /// note shows the "Add note" prompt instead.
        /// </summary>
        private void SetCurrentPhotoNotes(Photo currentPhoto)
        {
            this.CurrentPhotoNotes = null;
            if (currentPhoto != null)
            {
                this.CurrentPhotoNotes = currentPhoto.Notes;
            }

            if (string.IsNullOrWhiteSpace(this.CurrentPhotoNotes))
            {
                this.CurrentPhotoNotes = "Add note";
            }
        }

        /// <summary>
        /// Shown outside edit mode. This flag and the three that follow are switched together by
        /// EnterNotesEditMode and ExitNotesEditMode, and each raises a change only when its value
        /// actually changes.
        /// </summary>
        public bool ShouldShowTitleSection
        {
            get => this.shouldShowTitleSection;

            set
            {
                if (this.shouldShowTitleSection == value)
                {
                    return;
                }

                this.shouldShowTitleSection = value;
                this.RaisePropertyChanged(nameof(this.ShouldShowTitleSection));
            }
        }

        public bool ShouldShowEditNoteSection
        {
            get => this.shouldShowEditNoteSection;

            set
            {
                if (this.shouldShowEditNoteSection == value)
                {
                    return;
                }

                this.shouldShowEditNoteSection = value;
                this.RaisePropertyChanged(nameof(this.ShouldShowEditNoteSection));
            }
        }

        public bool ShouldShowAddNoteSection
        {
            get => this.shouldShowAddNoteSection;

            set
            {
                if (this.shouldShowAddNoteSection == value)
                {
                    return;
                }

                this.shouldShowAddNoteSection = value;
                this.RaisePropertyChanged(nameof(this.ShouldShowAddNoteSection));
            }
        }

        public bool ShouldShowEditingControlsSection
        {
            get => this.shouldShowEditingControlsSection;

            set
            {
                if (this.shouldShowEditingControlsSection == value)
                {
                    return;
                }

                this.shouldShowEditingControlsSection = value;
                this.RaisePropertyChanged(nameof(this.ShouldShowEditingControlsSection));
            }
        }

        /// <summary>
        /// Init sets this to false, and nothing else in this class changes it.
        /// </summary>
        public bool ShouldShowMoveCommand
        {
            get => this.shouldShowMoveCommand;

            set
            {
                if (this.shouldShowMoveCommand == value)
                {
                    return;
                }

                this.shouldShowMoveCommand = value;
                this.RaisePropertyChanged(nameof(ShouldShowMoveCommand));
            }
        }

        /// <summary>
        /// Init sets this to true; it controls whether the share command is shown.
        /// </summary>
        public bool ShouldShowShareCommand
        {
            get => this.shouldShowShareCommand;

            set
            {
                if (this.shouldShowShareCommand == value)
                {
                    return;
                }

                this.shouldShowShareCommand = value;
                this.RaisePropertyChanged(nameof(ShouldShowShareCommand));
            }
        }

        /// <summary>
        /// The constructor creates each command once. The setters raise a change so bindings pick
        /// up the instance.
        /// </summary>
        public MvvmHelpers.Commands.Command BeginEditingNotesCommand
        {
            get => this.beginEditingNotesCommand;
            set
            {
                if (Equals(this.beginEditingNotesCommand, value))
                {
                    return;
                }

                this.beginEditingNotesCommand = value;
                this.RaisePropertyChanged(nameof(BeginEditingNotesCommand));
            }
        }

        public MvvmHelpers.Commands.Command CancelEditNotesCommand
        {
            get => this.cancelEditNotesCommand;
            set
            {
                if (Equals(this.cancelEditNotesCommand, value))
                {
                    return;
                }

                this.cancelEditNotesCommand = value;
                this.RaisePropertyChanged(nameof(CancelEditNotesCommand));
            }
        }

        public MvvmHelpers.Commands.Command EditNotesDoneCommand
        {
            get => this.editNotesDoneCommand;
            set
            {
                if (Equals(this.editNotesDoneCommand, value))
                {
                    return;
                }

                this.editNotesDoneCommand = value;
                this.RaisePropertyChanged(nameof(EditNotesDoneCommand));
            }
        }

        public MvvmHelpers.Commands.Command DeletePhotoCommand
        {
            get => this.deletePhotoCommand;
            set
            {
                if (Equals(this.deletePhotoCommand, value))
                {
                    return;
                }

                this.deletePhotoCommand = value;
                this.RaisePropertyChanged(nameof(DeletePhotoCommand));
            }
        }

        public MvvmHelpers.Commands.AsyncCommand SharePhotoCommand
        {
            get => this.sharePhotoCommand;
            set
            {
                if (Equals(this.sharePhotoCommand, value))
                {
                    return;
                }

                this.sharePhotoCommand = value;
                this.RaisePropertyChanged(nameof(SharePhotoCommand));
            }
        }

        public MvvmHelpers.Commands.AsyncCommand ShowGalleryCommand
        {
            get => this.showGalleryCommand;
            set
            {
                if (Equals(this.showGalleryCommand, value))
                {
                    return;
                }

                this.showGalleryCommand = value;
                this.RaisePropertyChanged(nameof(ShowGalleryCommand));
            }
        }

        /// <summary>
        /// Bound to the photo list's scroll event; OnItemsViewScrolled turns scroll positions into
        /// CurrentPhotoIndex.
        /// </summary>
        public MvvmHelpers.Commands.Command<ItemsViewScrolledEventArgs> ScrolledCommand
        {
            get => this.scrolledCommand;
            set
            {
                if (Equals(this.ScrolledCommand, value))
                {
                    return;
                }

                this.scrolledCommand = value;
                this.RaisePropertyChanged(nameof(ScrolledCommand));
            }
        }

        /// <summary>
        /// Null and empty count as the same note only when both sides are blank; otherwise the
        /// comparison is ordinal and case-sensitive. Null vs "" gives false, null vs "a" gives
        /// true, and "a" vs "A" gives true.
        /// </summary>
        public bool HaveNotesChanged
        {
            get
            {
                if ((string.IsNullOrEmpty(this.originalPhotoNotes)) && (string.IsNullOrEmpty(this.EditedPhotoNotes)))
                {
                    return false;
                }

                return string.Compare(this.originalPhotoNotes, this.EditedPhotoNotes, StringComparison.Ordinal) != 0;
            }
        }

        /// <summary>
        /// In edit mode only the note editor section is visible; the title, add-note and editing
        /// controls are hidden.
        /// </summary>
        private void EnterNotesEditMode()
        {
            this.ShouldShowEditNoteSection = true;
            this.ShouldShowTitleSection = false;
            this.ShouldShowAddNoteSection = false;
            this.ShouldShowEditingControlsSection = false;
        }

        /// <summary>
        /// Restores the normal view with title, add-note and editing controls, and hides the
        /// editor. Init, cancel, done and loss of focus all end up here.
        /// </summary>
        private void ExitNotesEditMode()
        {
            this.ShouldShowTitleSection = true;
            this.ShouldShowEditNoteSection = false;
            this.ShouldShowAddNoteSection = true;
            this.ShouldShowEditingControlsSection = true;
        }

        /// <summary>
        /// Takes a snapshot of the original notes and seeds the editor with them before the edit
        /// section appears. With no current photo, the previous snapshot and edited text are left
        /// as they were.
        /// </summary>
        private void OnBeginEditingNotes()
        {
            if (this.CurrentPhoto != null)
            {
                this.originalPhotoNotes = this.CurrentPhoto.Notes;
                this.EditedPhotoNotes = this.CurrentPhoto.Notes;
            }

            this.EnterNotesEditMode();
            if (this.notesEditor != null)
            {
                // The editor is focused only if the view has attached one through
                // AttachToNotesEditor.
                this.notesEditor.SetFocusToEditor();
            }

            this.AnalyticsService.TrackEvent(this.ScreenContext, "photo popup begin editing notes");
        }

        /// <summary>
        /// Cancel only leaves edit mode. The photo's Notes are untouched, and EditedPhotoNotes is
        /// overwritten the next time editing begins.
        /// </summary>
        private void OnCancelEditNotes()
        {
            this.ExitNotesEditMode();
        }

        /// <summary>
        /// Edit mode is left first in every case. The save happens only with a brand, a current
        /// photo that has an Id, and non-null edited text; otherwise the edit is dropped silently.
        /// </summary>
        private async void OnEditNotesDone()
        {
            this.ExitNotesEditMode();

            if (this.Brand != null && this.CurrentPhoto != null && this.CurrentPhoto.Id != null && this.EditedPhotoNotes != null)
            {
                // The local photo and the displayed text are updated before saving, so the popup
                // shows the new note right away.
                this.CurrentPhoto.Notes = this.EditedPhotoNotes;
                this.SetCurrentPhotoNotes(this.CurrentPhoto);
                this.IsBusy = true;
                // Task.Yield hands control back before the synchronous save call runs, which gives
                // the busy state a chance to be seen.
                await Task.Yield();
                this.showroomService.SaveShowroomPhotoNotes(this.Brand.MarketId, this.Brand.ShownBy.ExhibitorCoreBrandId, this.CurrentPhoto.Id, this.EditedPhotoNotes);
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Deleting needs a brand and a current photo with an Id; otherwise it returns before
        /// tracking or asking.
        /// </summary>
        private async void OnDeletePhoto()
        {
            if (this.Brand == null || this.CurrentPhoto == null || this.CurrentPhoto.Id == null)
            {
                return;
            }

            this.AnalyticsService.TrackEvent(this.ScreenContext, "photo popup delete photo button pressed");

            // The user must confirm. Cancel leaves everything unchanged and IsBusy untouched.
            bool userHasConfirmed = await this.CoreMethods.DisplayAlert(string.Empty, "Are you sure you want to permanently remove this photo from @Market app? This cannot be undone.", "Yes", "Cancel");
            if (userHasConfirmed)
            {
                this.IsBusy = true;
                bool success = this.showroomService.DeleteShowroomPhoto(this.Brand.MarketId, this.Brand.ShownBy.ExhibitorCoreBrandId, this.CurrentPhoto.Id);
                if (success)
                {
                    // The popup closes only when the service reports success. If it fails, IsBusy
                    // is cleared and the popup stays open.
                    await CloseButtonTappedCommand.ExecuteAsync();
                }
                else
                {
                    this.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// iOS follows the centre item on every scroll event. Android takes the centre item when
        /// nothing is selected yet. After that it moves only once the current index is strictly
        /// before, or strictly after, all of the first, centre and last visible indices. Any other
        /// platform ignores scrolling.
        /// </summary>
        private void OnItemsViewScrolled(ItemsViewScrolledEventArgs args)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.CurrentPhotoIndex = args.CenterItemIndex;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                if (this.CurrentPhotoIndex == null)
                {
                    this.CurrentPhotoIndex = args.CenterItemIndex;
                }
                else if (this.CurrentPhotoIndex < args.FirstVisibleItemIndex && this.CurrentPhotoIndex < args.CenterItemIndex && this.CurrentPhotoIndex < args.LastVisibleItemIndex)
                {
                    this.CurrentPhotoIndex = args.CenterItemIndex;
                }
                else if (args.FirstVisibleItemIndex < this.CurrentPhotoIndex && args.CenterItemIndex < this.CurrentPhotoIndex && args.LastVisibleItemIndex < this.CurrentPhotoIndex)
                {
                    this.CurrentPhotoIndex = args.CenterItemIndex;
                }
            }
        }

        /// <summary>
        /// Sharing writes the current photo's bytes to a cache file and hands that file to the
        /// system share sheet through Xamarin.Essentials.
        /// </summary>
        private async Task OnSharePhotoAsync()
        {
            if (this.CurrentPhoto == null)
            {
                return;
            }

            string filePath = this.SavePhotoToCacheDirectory(this.CurrentPhoto);
            if (filePath == null)
            {
                return;
            }

            await Share.RequestAsync(new ShareFileRequest
                                     {
                                         Title = "Sharing a Photo",
                                         File = new ShareFile(filePath),
                                     });
        }

        /// <summary>
        /// Writes ImageBytes into FileSystem.CacheDirectory under a time-based name and returns the
        /// full path. File.WriteAllBytes creates the file, or overwrites it if it already exists.
        /// </summary>
        private string SavePhotoToCacheDirectory(Photo photo)
        {
            if (photo == null)
            {
                return null;
            }

            string photoFileName = this.GetUniquePhotoFileName();
            string filePath = Path.Combine(FileSystem.CacheDirectory, photoFileName);
            File.WriteAllBytes(filePath, photo.ImageBytes);

            return filePath;
        }

        /// <summary>
        /// Builds names like PHOTO-YYYY-MM-DD-hh-mm-ss.jpeg from the local clock, down to the
        /// second. The year is written as is, and every other part is padded to two digits.
        /// </summary>
        private string GetUniquePhotoFileName()
        {
            DateTime now = DateTime.Now;
            return $"PHOTO-{now.Year}-{this.Padded(now.Month)}-{this.Padded(now.Day)}-{this.Padded(now.Hour)}-{this.Padded(now.Minute)}-{this.Padded(now.Second)}{".jpeg"}";
        }

        /// <summary>
        /// Formats with "D2", so 7 becomes "07" and 12 stays "12".
        /// </summary>
        private string Padded(int val)
        {
            return val.ToString("D2");
        }

        /// <summary>
        /// Raises HaveNotesChanged as well, because that value is derived from this text.
        /// </summary>
        public string EditedPhotoNotes
        {
            get => this.editedPhotoNotes;
            set
            {
                if (string.Equals(this.editedPhotoNotes, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.editedPhotoNotes = value;
                this.RaisePropertyChanged(nameof(HaveNotesChanged));
                this.RaisePropertyChanged(nameof(EditedPhotoNotes));
            }
        }

        /// <summary>
        /// Display text only. SetCurrentPhotoNotes sets it from the current photo, and it never
        /// writes back to Photo.Notes.
        /// </summary>
        public string CurrentPhotoNotes
        {
            get => this.currentPhotoNotes;
            set
            {
                if (string.Equals(this.currentPhotoNotes, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.currentPhotoNotes = value;
                this.RaisePropertyChanged(nameof(CurrentPhotoNotes));
            }
        }

        public PhotoPopupPageModel(IDataService dataService,
                                   IConnectivity connectivityService,
                                   IExternalLoggingService externalLoggingService,
                                   IAppServices appServices,
                                   IAppStateManager appStateManager,
                                   IAnalyticsService analyticsService,
                                   ICameraService cameraService,
                                   IPhotoAlbumService photoAlbumService,
                                   IUserPreferences userPreferences,
                                   IInAppReviewService reviewService,
                                   IStorageManager storageManager)
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
            // The showroom service is fetched once and later used to save notes and delete photos.
            this.showroomService = dataService.GetShowroomService(false);

            analyticsService.TrackScreenNavigation(this.ScreenContext);

            // The dictionary and Photos are created before any command can run. Init and
            // CurrentPhotoIndex assume Photos is not null.
            this.photoRetrieversByIdentifier = new Dictionary<string, Task>();

            this.Photos = new ObservableCollection<Photo>();

            this.BeginEditingNotesCommand = new MvvmHelpers.Commands.Command(this.OnBeginEditingNotes);
            this.CancelEditNotesCommand = new MvvmHelpers.Commands.Command(this.OnCancelEditNotes);
            this.EditNotesDoneCommand = new MvvmHelpers.Commands.Command(this.OnEditNotesDone);
            this.DeletePhotoCommand = new MvvmHelpers.Commands.Command(this.OnDeletePhoto);
            this.SharePhotoCommand = new MvvmHelpers.Commands.AsyncCommand(this.OnSharePhotoAsync);
            this.ShowGalleryCommand = new MvvmHelpers.Commands.AsyncCommand(this.OnShowGalleryCommandAsync);
            this.ScrolledCommand = new MvvmHelpers.Commands.Command<ItemsViewScrolledEventArgs>(this.OnItemsViewScrolled);
        }

        /// <summary>
        /// Closes this popup first, then looks for an existing gallery page in the stack, and
        /// failing that a details page, removing the pages above whichever it finds. Any exception
        /// is recorded, and the analytics event is tracked in either case.
        /// </summary>
        private async Task OnShowGalleryCommandAsync()
        {
            try
            {
                await this.CloseButtonTappedCommand.ExecuteAsync();

                var rootPage = this.CoreMethods.RemovePagesAfterPageModel<ShowroomGalleryPageModel>();
                if (rootPage == null)
                {
                    rootPage = this.CoreMethods.RemovePagesAfterPageModel<ShowroomDetailsPageModel>();
                }

                // call to CoreMethods above will remove the camera page, so need to close the modal here
                // otherwise we get into bad state.
                if (this.BuyerMarket != null && this.navigatedFrom == NavigationPageType.CameraPage)
                {
                    await this.CloseModalButtonTappedCommand.ExecuteAsync();
                }

                // No gallery or details page was found, so a gallery is pushed with a details page
                // beneath it. Both get the same brand and market arguments.
                if (rootPage == null)
                {
                    // coming from someplace else (NOT the gallery)
                    var navArgs = new BaseMarketPageNavigationArgs
                                  {
                                      BuyerMarket = this.BuyerMarket,
                                      Brand = this.Brand,
                                  };

                    await this.CoreMethods.PushPageModelWithPreviousView<ShowroomGalleryPageModel, ShowroomDetailsPageModel>(navArgs, navArgs);
                }
                else
                {
                    var page = FreshMvvm.PageExtensions.GetModel(rootPage);

                    // have to reinitialize whichever page is there due to limitations of freshmvvm
                    // (it won't reinvoke init on ShowroomGalleryPageModel otherwise)
                    if (page is ShowroomGalleryPageModel galleryPage)
                    {
                        var galleryPageBrand = galleryPage?.Brand;
                        var galleryPageBuyerMarket = galleryPage?.BuyerMarket;
                        // The existing gallery is set up again only when its brand or market
                        // differs from this popup's. In that case its previous details page is
                        // refreshed with the same arguments.
                        if (this.Brand?.ShownBy.ExhibitorCoreBrandId != galleryPageBrand?.ShownBy.ExhibitorCoreBrandId ||
                            this.BuyerMarket?.Market.MarketId != galleryPageBuyerMarket?.Market.MarketId)
                        {
                            var args = new BaseMarketPageNavigationArgs
                                       {
                                           BuyerMarket = this.BuyerMarket,
                                           Brand = this.Brand,
                                       };

                            galleryPage?.SetupGallery(args);

                            var previousPageModel = galleryPage?.PreviousPageModel as ShowroomDetailsPageModel;
                            var previousPageArgs = new BaseMarketPageNavigationArgs
                                                   {
                                                       BuyerMarket = this.BuyerMarket,
                                                       Brand = this.Brand,
                                                   };

                            await previousPageModel?.Setup(previousPageArgs);
                        }
                    }
                    else if (page is ShowroomDetailsPageModel detailsPage)
                    {
                        var detailsPageBrand = detailsPage?.Brand;
                        var detailsPageBuyerMarket = detailsPage?.BuyerMarket;
                        // An existing details page is refreshed only if its brand or market
                        // differs. A gallery is then pushed on top of it in every case.
                        if (this.Brand?.ShownBy.ExhibitorCoreBrandId != detailsPageBrand?.ShownBy.ExhibitorCoreBrandId ||
                            this.BuyerMarket?.Market.MarketId != detailsPageBuyerMarket?.Market.MarketId)
                        {
                            await detailsPage?.Setup(new BaseMarketPageNavigationArgs
                                                     {
                                                         BuyerMarket = this.BuyerMarket,
                                                         Brand = this.Brand,
                                                     });
                        }

                        await this.CoreMethods.PushPageModel<ShowroomGalleryPageModel>(new BaseMarketPageNavigationArgs
                                                                                       {
                                                                                           BuyerMarket = this.BuyerMarket,
                                                                                           Brand = this.Brand,
                                                                                       }, false, true);
                    }
                    else
                    {
                        // The remaining page is of some other type, so the same
                        // gallery-over-details push is used as when nothing was found.
                        var navArgs = new BaseMarketPageNavigationArgs
                                      {
                                          BuyerMarket = this.BuyerMarket,
                                          Brand = this.Brand,
                                      };

                        await this.CoreMethods.PushPageModelWithPreviousView<ShowroomGalleryPageModel, ShowroomDetailsPageModel>(navArgs, navArgs);
                    }

                    rootPage = null;
                }
            }
            catch (Exception ex)
            {
                this.RecordHandleException(ex);
            }

            this.AnalyticsService.TrackEvent(this.ScreenContext, "photo detail control tapped to open gallery");
        }

        /// <summary>
        /// Lets the view hand over its note editor, so OnBeginEditingNotes can move focus into it.
        /// </summary>
        public void AttachToNotesEditor(INotesEditor notesEditor)
        {
            this.notesEditor = notesEditor;
        }

        /// <summary>
        /// On every platform except Android, losing focus leaves edit mode. On Android only the
        /// done or cancel commands leave it.
        /// </summary>
        public void OnEditorLosesFocus()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                this.ExitNotesEditMode();
            }
        }

        public override string ScreenContext => "photo popup page";

        public override void Init(object initData)
        {
            // since PhotoPopupPage is presented as a modal, there are cases where Init gets called multiple
            // times for the same object (if some other modal gets pushed onto the page and returns to this 
            // page because of a change to the screen size, for example), and if we don't guard against this
            // we end up in a bogus state as we're potentially resetting some of the page properties right after
            // they've been initialized.
            if (this.initialized)
            {
                return;
            }

            this.initialized = true;

            // The base class is initialised before any of this page's state is set.
            base.Init(initData);

            this.ShouldShowMoveCommand = false;
            this.ShouldShowShareCommand = true;

            // Data of any other type leaves Photos empty and CurrentPhotoIndex null. The share and
            // move flags are still set, and edit mode is never reset.
            if (!(initData is PhotoPopupPageArgs photoPopupPageArgs))
            {
                return;
            }

            this.BuyerMarket = photoPopupPageArgs.BuyerMarket;
            this.Brand = photoPopupPageArgs.Exhibitor;
            // The args must carry a non-null Exhibitor, because its Name becomes the title.
            this.Title = this.Brand.Name;

            this.navigatedFrom = photoPopupPageArgs.NavigatedFrom;

            // The existing collection is cleared and refilled, so bindings to Photos keep the same
            // instance.
            this.Photos.Clear();

            foreach (Photo photo in photoPopupPageArgs.Photos)
            {
                this.Photos.Add(photo);
            }

            // A null or zero start selects photo 0 right away, which sets the note text and starts
            // loading photos 0 to 2. This requires at least one photo, because the setter rejects
            // 0 on an empty list. Any other start is only published through InitialPhotoIndex, and
            // CurrentPhotoIndex stays null until the first scroll event.
            if (photoPopupPageArgs.StartingPhotoIndex == null || photoPopupPageArgs.StartingPhotoIndex.Value == 0)
            {
                this.CurrentPhotoIndex = 0;
            }
            else
            {
                this.InitialPhotoIndex = photoPopupPageArgs.StartingPhotoIndex.Value;
            }

            // The popup always opens in view mode, with the title, add-note and editing controls
            // shown.
            this.ExitNotesEditMode();
        }

        /// <summary>
        /// Starting position handed to the view. Only Init sets it, and only when the start is
        /// neither null nor zero.
        /// </summary>
        public int InitialPhotoIndex
        {
            get => this.initialPhotoIndex;
            private set
            {
                if (this.initialPhotoIndex == value)
                {
                    return;
                }

                this.initialPhotoIndex = value;
                this.RaisePropertyChanged(nameof(this.InitialPhotoIndex));
            }
        }
    }
}
