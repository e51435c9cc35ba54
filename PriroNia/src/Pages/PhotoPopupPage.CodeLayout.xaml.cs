/*
 * Builds the photo popup in code, binding its controls' visibility, text and commands to
 * page-model properties, inside a pan-gesture container.
 */
using PriroNia.Controls;
using PriroNia.Controls.Gestures;
using PriroNia.PageModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace PriroNia.Pages
{
    public partial class PhotoPopupPage
    {
        private void InitializeComponent()
        {
            var titleSection = new Grid();
            titleSection.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowTitleSection));

            var titleLabel = new Label();
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowTitleSection));
            titleLabel.SetBinding(Label.TextProperty, nameof(PhotoPopupPageModel.Title));

            var closeButton = new Button { Text = "Close", HorizontalOptions = LayoutOptions.End };
            closeButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowTitleSection));
            closeButton.SetBinding(Button.CommandProperty, nameof(PhotoPopupPageModel.CloseButtonTappedCommand));

            titleSection.Children.Add(titleLabel);
            titleSection.Children.Add(closeButton);

            PhotoCollectionView = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    SnapPointsAlignment = SnapPointsAlignment.Center
                }
            };
            PhotoCollectionView.SetBinding(ItemsView.ItemsSourceProperty, nameof(PhotoPopupPageModel.Photos));
            var scrolledBehavior = new EventToCommandBehavior { EventName = nameof(ItemsView.Scrolled) };
            scrolledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(PhotoPopupPageModel.ScrolledCommand));
            PhotoCollectionView.Behaviors.Add(scrolledBehavior);

            var editNoteSection = new StackLayout();
            editNoteSection.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowEditNoteSection));

            NotesEditor = new NoAccessoryViewEditor { AutoSize = EditorAutoSizeOption.TextChanges };
            NotesEditor.SetBinding(Editor.TextProperty, nameof(PhotoPopupPageModel.EditedPhotoNotes), BindingMode.TwoWay);

            var cancelEditButton = new Button { Text = "Cancel" };
            cancelEditButton.SetBinding(Button.CommandProperty, nameof(PhotoPopupPageModel.CancelEditNotesCommand));

            var doneEditButton = new Button { Text = "Done" };
            doneEditButton.SetBinding(Button.CommandProperty, nameof(PhotoPopupPageModel.EditNotesDoneCommand));
            doneEditButton.SetBinding(VisualElement.IsEnabledProperty, nameof(PhotoPopupPageModel.HaveNotesChanged));

            editNoteSection.Children.Add(NotesEditor);
            editNoteSection.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Children = { cancelEditButton, doneEditButton }
            });

            var addNoteSection = new StackLayout();
            addNoteSection.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowAddNoteSection));
            var beginEditingTap = new TapGestureRecognizer();
            beginEditingTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PhotoPopupPageModel.BeginEditingNotesCommand));
            addNoteSection.GestureRecognizers.Add(beginEditingTap);

            var currentNotesLabel = new Label();
            currentNotesLabel.SetBinding(Label.TextProperty, nameof(PhotoPopupPageModel.CurrentPhotoNotes));
            addNoteSection.Children.Add(currentNotesLabel);

            var editingControlsSection = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            editingControlsSection.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowEditingControlsSection));

            var galleryButton = new Button { Text = "Gallery" };
            galleryButton.SetBinding(Button.CommandProperty, nameof(PhotoPopupPageModel.ShowGalleryCommand));

            var moveButton = new Button { Text = "Move" };
            moveButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowMoveCommand));

            var shareButton = new Button { Text = "Share" };
            shareButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowShareCommand));
            shareButton.SetBinding(Button.CommandProperty, nameof(PhotoPopupPageModel.SharePhotoCommand));

            var deleteButton = new Button { Text = "Delete" };
            deleteButton.SetBinding(Button.CommandProperty, nameof(PhotoPopupPageModel.DeletePhotoCommand));

            editingControlsSection.Children.Add(galleryButton);
            editingControlsSection.Children.Add(moveButton);
            editingControlsSection.Children.Add(shareButton);
            editingControlsSection.Children.Add(deleteButton);

            var bottomDivider = new BoxView { HeightRequest = 1 };
            bottomDivider.SetBinding(VisualElement.IsVisibleProperty, nameof(PhotoPopupPageModel.ShouldShowEditingControlsSection));

            PopupMainView = new StackLayout
            {
                Children =
                {
                    titleSection,
                    PhotoCollectionView,
                    editNoteSection,
                    addNoteSection,
                    editingControlsSection,
                    bottomDivider
                }
            };

            Container = new PanGestureContainer { Content = PopupMainView };
            Content = Container;
        }
    }
}
