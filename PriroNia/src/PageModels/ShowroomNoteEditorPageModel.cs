/*
 * Lets the user edit the showroom note for one brand. Init loads the stored note into both an
 * original and an edited copy, and HaveNotesChanged compares the two. The done command saves the
 * edited text only when it differs and a user is signed in, and leaves the page only if the save
 * succeeds. Delete clears the edited text and puts focus back on the editor view attached through
 * AttachToNotesEditor.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using PriroNia.Pages;
using MvvmHelpers.Commands;

namespace PriroNia.PageModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ShowroomNoteEditorPageModel : BaseExhibitorPageModel
    {
        #region Private Member Variables

        private readonly IShowroomService showroomService;

        /// <summary>
        /// Set by the page through AttachToNotesEditor; while it is unset, OnDeleteNotes skips the
        /// refocus.
        /// </summary>
        private INotesEditor noteEditor;
        private string formattedTitle;
        private string originalShowroomNotes;
        private string editedShowroomNotes;

        private Command editNotesDoneCommand;
        private Command deleteNotesCommand;
        private AsyncCommand showMarketPlannerCommand;

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="ShowroomNoteEditorPageModel"/> class.
        /// </summary>
        public ShowroomNoteEditorPageModel(IAppStateManager appStateManager,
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
            showroomService = dataService.GetShowroomService();

            EditNotesDoneCommand = new Command(OnEditNotesDone);
            DeleteNotesCommand = new Command(OnDeleteNotes);
            ShowMarketPlannerCommand = new AsyncCommand(OnShowMarketPlannerAsync);
        }

        #region Properties

        public override string ScreenContext => "showroom notes editor page";

        public string FormattedTitle
        {
            get => formattedTitle;
            set
            {
                if (string.Equals(formattedTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                formattedTitle = value;
                RaisePropertyChanged("FormattedTitle");
            }
        }

        public void AttachToNotesEditor(INotesEditor noteEditor)
        {
            this.noteEditor = noteEditor;
        }

        /// <summary>
        /// False for both null and empty text, so delete is offered only while there is text to
        /// clear.
        /// </summary>
        public bool IsDeleteAvailable => !string.IsNullOrEmpty(EditedShowroomNotes);

        public bool HaveNotesChanged
        {
            get
            {
                // Null and empty count as the same text: original null and edited "" give false.
                // Other values are compared ordinally, so original "a" and edited "A" give true.
                if (string.IsNullOrEmpty(OriginalShowroomNotes) && string.IsNullOrEmpty(EditedShowroomNotes))
                {
                    return false;
                }

                return string.Compare(OriginalShowroomNotes, EditedShowroomNotes, StringComparison.Ordinal) != 0; 
            }
        }

        public string OriginalShowroomNotes
        {
            get => originalShowroomNotes;
            set
            {
                if (string.Equals(originalShowroomNotes, value, StringComparison.Ordinal))
                {
                    return;
                }

                originalShowroomNotes = value;
                // Both setters notify HaveNotesChanged because it depends on both values.
                RaisePropertyChanged(nameof(HaveNotesChanged));
                RaisePropertyChanged(nameof(OriginalShowroomNotes));
            }
        }

        public string EditedShowroomNotes
        {
            get => editedShowroomNotes;
            set
            {
                if (string.Equals(editedShowroomNotes, value, StringComparison.Ordinal))
                {
                    return;
                }

                editedShowroomNotes = value;

                // A new edited text can also flip IsDeleteAvailable, so bindings are told about
                // that as well.
                RaisePropertyChanged(nameof(IsDeleteAvailable));
                RaisePropertyChanged(nameof(HaveNotesChanged));
                RaisePropertyChanged(nameof(EditedShowroomNotes));
            }
        }

        public Command EditNotesDoneCommand
        {
            get => editNotesDoneCommand;
            set
            {
                if (Equals(EditNotesDoneCommand, value))
                {
                    return;
                }

                editNotesDoneCommand = value;
                RaisePropertyChanged(nameof(EditNotesDoneCommand));
            }
        }

        public Command DeleteNotesCommand
        {
            get => deleteNotesCommand;
            set
            {
                if (Equals(DeleteNotesCommand, value))
                {
                    return;
                }

                deleteNotesCommand = value;
                RaisePropertyChanged(nameof(DeleteNotesCommand));
            }
        }

        public AsyncCommand ShowMarketPlannerCommand
        {
            get => showMarketPlannerCommand;
            set
            {
                if (Equals(showMarketPlannerCommand, value))
                {
                    return;
                }

                showMarketPlannerCommand = value;
                RaisePropertyChanged(nameof(ShowMarketPlannerCommand));
            }
        }

        #endregion

        #region PageModel Overrides

        public override async void Init(object initData)
        {
            base.Init(initData);

            // Uses Brand right after base.Init, so base.Init must have set Brand from the init
            // data.
            FormattedTitle = $"Notes for {Brand.Name}";

            // The note loads 300 ms after Init returns. Setting Edited before Original makes
            // HaveNotesChanged briefly true for a non-empty note: for "abc", Edited "abc" with
            // Original null is a change, and then Original "abc" makes it false again.
            await Task.Delay(300);
            EditedShowroomNotes = showroomService.GetShowroomNote(Brand);
            OriginalShowroomNotes = EditedShowroomNotes;
        }

        #endregion

        #region Private Methods

        private void OnEditNotesDone()
        {
            // Nothing is saved when the text is unchanged, no user is signed in or no brand is
            // set; the command then does nothing.
            if (!HaveNotesChanged 
                || AppStateManager.CurrentSignedInUser == null
                || Brand == null)
            {
                return;
            }

            // The page is popped only when the save reports success; on failure the user stays on
            // the editor with the edited text.
            if (showroomService.SaveShowroomNote(
                AppStateManager.CurrentSignedInUser.AppUserId, 
                Brand, 
                EditedShowroomNotes))
            {
                CoreMethods.PopPageModel(false, true);
            }
        }

        private void OnDeleteNotes()
        {
            // Clearing to empty turns IsDeleteAvailable off, and it makes HaveNotesChanged true
            // when the original note had text, so the deletion can then be saved with done.
            EditedShowroomNotes = string.Empty;
            noteEditor?.SetFocusToEditor();
        }

        private async Task OnShowMarketPlannerAsync()
        {
            // Hands the market planner navigation to the inherited ShowMarketPlanner.
            await ShowMarketPlanner();
        }

        #endregion
    }
}
