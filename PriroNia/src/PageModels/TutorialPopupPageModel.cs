/*
 * Fills a tutorial popup's heading and up to four instruction lines according to the TutorialType
 * passed to Init. It also records in user preferences that the tutorial was dismissed once the
 * popup goes away. Init maps each known type to fixed texts and heading values through small
 * setters that also switch on the matching visibility flag; any other input shows a not-found
 * message. Dismissal is recorded both from the Got It command and from the page-popped handler,
 * and only when Init received a TutorialType.
 */
using System;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using MvvmHelpers.Commands;

using PriroNia.Common.Interfaces;
using PriroNia.Extensions;

namespace PriroNia.PageModels
{
    public class TutorialPopupPageModel : BasePopupPageModel
    {
        /// <summary>
        /// Null when Init received anything other than a boxed TutorialType. In that case no
        /// dismissal is recorded.
        /// </summary>
        TutorialType? tutorialType;

        public TutorialPopupPageModel(IAppStateManager appStateManager,
            IExternalLoggingService externalLoggingService,
            IConnectivity connectivityService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager)
            : base(appStateManager,
            externalLoggingService,
            connectivityService,
            appServices,
            analyticsService,
            dataService, 
            userPreferences,
            reviewService,
            storageManager)
        {
            // Only the Got It command is created here.
            GotItTappedCommand = new Command(OnGotItTappedCommand);
        }

        public override string ScreenContext => "tutorial popup page";

        #region bindable properties

        #region commands

        Command gotItTappedCommand;
        public Command GotItTappedCommand { get => gotItTappedCommand; set { if (object.Equals(GotItTappedCommand, value)) return; gotItTappedCommand = value; this.RaisePropertyChanged(); } }

        #endregion

        string headingIconGlyph;
        public string HeadingIconGlyph
        {
            get { return headingIconGlyph; }
            set { if (string.Equals(headingIconGlyph, value, StringComparison.Ordinal)) return; headingIconGlyph = value; this.RaisePropertyChanged(); }
        }

        string headingTitle;
        public string HeadingTitle
        {
            get { return headingTitle; }
            set { if (string.Equals(headingTitle, value, StringComparison.Ordinal)) return; headingTitle = value; this.RaisePropertyChanged(); }
        }

        bool shouldShowInstructionOne;
        public bool ShouldShowInstructionOne
        {
            get { return shouldShowInstructionOne; }
            set { if (shouldShowInstructionOne == value) return; shouldShowInstructionOne = value; this.RaisePropertyChanged(); }
        }

        bool shouldShowInstructionTwo;
        public bool ShouldShowInstructionTwo
        {
            get { return shouldShowInstructionTwo; }
            set { if (shouldShowInstructionTwo == value) return; shouldShowInstructionTwo = value; this.RaisePropertyChanged(); }
        }

        bool shouldShowInstructionThree;
        public bool ShouldShowInstructionThree
        {
            get { return shouldShowInstructionThree; }
            set { if (shouldShowInstructionThree == value) return; shouldShowInstructionThree = value; this.RaisePropertyChanged(); }
        }

        bool shouldShowInstructionFour;
        public bool ShouldShowInstructionFour
        {
            get { return shouldShowInstructionFour; }
            set { if (shouldShowInstructionFour == value) return; shouldShowInstructionFour = value; this.RaisePropertyChanged(); }
        }

        string instructionOneText;
        public string InstructionOneText
        {
            get { return instructionOneText; }
            set { if (string.Equals(instructionOneText, value, StringComparison.Ordinal)) return; instructionOneText = value; this.RaisePropertyChanged(); }
        }

        string instructionTwoText;
        public string InstructionTwoText
        {
            get { return instructionTwoText; }
            set { if (string.Equals(instructionTwoText, value, StringComparison.Ordinal)) return; instructionTwoText = value; this.RaisePropertyChanged(); }
        }

        string instructionThreeText;
        public string InstructionThreeText
        {
            get { return instructionThreeText; }
            set { if (string.Equals(instructionThreeText, value, StringComparison.Ordinal)) return; instructionThreeText = value; this.RaisePropertyChanged(); }
        }

        string instructionFourText;
        public string InstructionFourText
        {
            get { return instructionFourText; }
            set { if (string.Equals(instructionFourText, value, StringComparison.Ordinal)) return; instructionFourText = value; this.RaisePropertyChanged(); }
        }

        bool shouldShowCameraImage;
        public bool ShouldShowCameraImage
        {
            get { return shouldShowCameraImage; }
            set { if (shouldShowCameraImage == value) return; shouldShowCameraImage = value; this.RaisePropertyChanged(); }
        }

        #endregion

        #region event methods

        /// <summary>
        /// Records the dismissal first, then closes the popup.
        /// </summary>
        async void OnGotItTappedCommand()
        {
            NotifyTutorialDismissal();
            await CoreMethods.PopPopupPageModel(true);
        }

        /// <summary>
        /// Also records the dismissal here, so it is saved when the page is popped without the Got
        /// It button.
        /// </summary>
        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);
            NotifyTutorialDismissal();
        }

        #endregion

        #region methods

        /// <summary>
        /// Passes the stored type to user preferences; it does nothing when Init did not receive a
        /// TutorialType.
        /// </summary>
        void NotifyTutorialDismissal()
        {
            if (tutorialType != null)
            {
                UserPreferences.DismissTutorial((TutorialType)tutorialType);
            }
        }

        /// <summary>
        /// Chooses the popup content from initData. Visibility flags are only ever set to true
        /// here, so a line's flag is on only if its setter ran.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            // The as cast gives null for null input or any other object type instead of throwing.
            tutorialType = initData as TutorialType?;

            if (tutorialType == null)
            {
                SetUnrecognizableTutorial();
                return; 
            }

            // Camera, MarketPlan and BrandDirectory show three instructions. Only ShowroomDetails
            // shows a fourth.
            switch(tutorialType)
            {
                case TutorialType.Camera:
                    SetInstructionOneText("Capture & save photos by showroom ");
                    SetInstructionTwoText("Add notes to your Photos & share them with anyone");
                    SetInstructionThreeText("Photos automatically organized in your device's photo album");
                    HeadingIconGlyph = "\ue982";
                    HeadingTitle = "IN-APP CAMERA";
                    // Camera is the only type that turns on the camera image.
                    ShouldShowCameraImage = true;
                    break;
                case TutorialType.MarketPlan:
                    SetInstructionOneText("Add brands to your plan");
                    SetInstructionTwoText("Prioritize by location or create a custom sort");
                    SetInstructionThreeText("Visits, photos & notes organized here automatically");
                    HeadingIconGlyph = "\ue952";
                    HeadingTitle = "CUSTOM MARKET PLAN";
                    break;
                case TutorialType.BrandDirectory:
                    SetInstructionOneText("Search & discover new brands");
                    SetInstructionTwoText("Customize Search by Location & Category");
                    SetInstructionThreeText("Add brands to market plan");
                    HeadingIconGlyph = "\ue970";
                    HeadingTitle = "BRAND DIRECTORY";
                    break;
                case TutorialType.ShowroomDetails:
                    SetInstructionOneText("Get step by step directions");
                    SetInstructionTwoText("Add brand to your market plan");
                    SetInstructionThreeText("Create or review brand album & notes");
                    SetInstructionFourText("Connect with brand");
                    HeadingIconGlyph = "\ue923";
                    HeadingTitle = "SHOWROOM DETAILS";
                    break;
                // Reached by a TutorialType value with no case above. tutorialType is not null
                // here, so that value is still marked dismissed on close.
                default:
                    SetUnrecognizableTutorial();
                    break;
            }
        }

        /// <summary>
        /// Shows a single not-found instruction with its own heading icon and title; instructions
        /// two to four stay hidden.
        /// </summary>
        void SetUnrecognizableTutorial()
        {
            SetInstructionOneText("Requested tutorial not found");
            HeadingIconGlyph = "\ue984";
            HeadingTitle = "NOT FOUND";
        }

        /// <summary>
        /// Each instruction setter turns on its visibility flag and then sets the text, so any line
        /// that gets text is also shown.
        /// </summary>
        void SetInstructionOneText(string instructionText)
        {
            ShouldShowInstructionOne = true;
            InstructionOneText = instructionText;
        }

        void SetInstructionTwoText(string instructionText)
        {
            ShouldShowInstructionTwo = true;
            InstructionTwoText = instructionText;
        }

        void SetInstructionThreeText(string instructionText)
        {
            ShouldShowInstructionThree = true;
            InstructionThreeText = instructionText;
        }

        void SetInstructionFourText(string instructionText)
        {
            ShouldShowInstructionFour = true;
            InstructionFourText = instructionText;
        }

        #endregion
    }
}
