using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PriroNia.PageModels;

namespace PriroNia.Pages
{
    /// <summary>
    /// Displays a popup with a scroller of photos.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPopupPage : BasePopupPage, INotesEditor
    {
        #region Constants

        /// <summary>
        /// Describes a vertical margin to apply to the popup page in order to leave a little margin at the top and bottom.
        /// </summary>
        public const double TopBottomMargins = 90;

        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public PhotoPopupPage ()
		{
			// Margins are applied in OnAppearingAnimationBegin, when the model's ScreenHeight is
			// available; for a screen height of 800 the view gets 710.
			InitializeComponent ();
		}

        #endregion

        #region INotesEditor Implementation

        #region Protected Methods

        /// <summary>
        /// Called when the animation starts.  This is used to expand the view.
        /// </summary>
        protected override void OnAppearingAnimationBegin()
        {
            // Bubble up.
            base.OnAppearingAnimationBegin();

            // Resolve our BindingContext value.
            PhotoPopupPageModel model = this.BindingContext as PhotoPopupPageModel;
            // Without a PhotoPopupPageModel the height is left alone and the editor is never
            // hooked up, so unfocus and focus requests are not wired.
            if (model == null)
                return;

            // Expand vertically.
            this.PopupMainView.HeightRequest = model.ScreenHeight - PhotoPopupPage.TopBottomMargins;

            // Handle the editor's Unfocused event.
            this.NotesEditor.Unfocused += this.NotesEditor_Unfocused;

            // After the initial display sequence, we need to attach the model to the editor.
            this.AttachToViewModel();

        }

        /// <summary>
        /// Called when the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {

            // Bubble up.
            base.OnAppearing();

            // Resolve the view model.
            PhotoPopupPageModel model = this.BindingContext as PhotoPopupPageModel;
            if (model == null)
                return;

            // Index 0 is the first photo, which a new collection already shows, so only a later
            // starting photo needs a scroll.
            if (model.InitialPhotoIndex > 0)
            {
                // The -1 group index means the items are not grouped, and false skips the scroll
                // animation so the popup opens on the chosen photo.
                this.PhotoCollectionView.ScrollTo(model.InitialPhotoIndex, -1, ScrollToPosition.MakeVisible, false);
            }
        }

        #endregion

        #endregion

        #region Private Methods

        #region Helper Methods

        /// <summary>
        /// Handles when the editor loses focus.
        /// </summary>
        /// <param name="sender">Object sending the message</param>
        /// <param name="e">Event Arguments</param>
        private void NotesEditor_Unfocused(object sender, FocusEventArgs e)
        {
            // Resolve the view model.
            PhotoPopupPageModel model = this.BindingContext as PhotoPopupPageModel;
            // The binding context can change or be cleared after the handler is attached, so it is
            // resolved again on every unfocus.
            if (model == null)
                return;
            model.OnEditorLosesFocus();
        }

        /// <summary>
        /// After the initial display sequence, we need to attach the model to the editor.
        /// </summary>
        private void AttachToViewModel()
        {
            // Resolve our BindingContext value.
            PhotoPopupPageModel model = this.BindingContext as PhotoPopupPageModel;
            // Passes this page as the INotesEditor so the model can call SetFocusToEditor.
            if (model == null)
                return;

            // Give the model a hook to us, since we are inside the view that is being switched up.
            model.AttachToNotesEditor(this);
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Places focus into the note editor.
        /// </summary>
        public void SetFocusToEditor()
        {
            // Focus may not take if the editor is not yet shown, so this is meant for after the
            // appearing animation has started.
            this.NotesEditor.Focus();
        }

        #endregion

        #endregion
    }
}
