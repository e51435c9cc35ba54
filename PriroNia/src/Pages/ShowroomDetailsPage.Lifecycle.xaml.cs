/*
 * Builds the showroom details screen in code once a ShowroomDetailsPageModel becomes the binding
 * context, placing photo, notes, photo-capture, specials and flyer controls into the page's root
 * Grid at columns the model supplies. The constructor hooks that handler and subscribes to a
 * special-updated message. OnAppearing then adjusts the bottom padding for orientation and device
 * model, and asks MessagingCenterCommands to load a special, passing OrientationRefresh.
 */
using System;
using PriroNia.Controls;
using PriroNia.EventArguments;
using PriroNia.PageModels;
using PriroNia.Services;
using PriroNia.Services.XamarinIonic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowroomDetailsPage : BaseContentPage
    {
        public ShowroomDetailsPage()
        {
            this.InitializeComponent();
            Shell.SetNavBarIsVisible(this, false);

            BindingContextChanged += ShowroomDetailsPage_BindingContextChanged;
            MessagingCenterCommands.SubscribeSpecialUpdatedCommand();
        }

        private void ShowroomDetailsPage_BindingContextChanged(object sender, EventArgs e)
        {
            // Any other binding context, including null, leaves the page unchanged, so the
            // controls below are only built for this page model.
            if (!(BindingContext is ShowroomDetailsPageModel pageModel))
                return;
            
            pageModel.HasBeenSeen = true;
            Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, 0);
            // The cast assumes the XAML root content is a Grid; any other content type throws
            // InvalidCastException here.
            Grid parentGrid = (Grid)this.Content;
            
            var photoOneControl=new SquarePhotoControl(pageModel, pageModel.PhotoOne, tappedCommand:pageModel.PhotoControlTappedCommand,  longPressedCommand: pageModel.PhotoLongPressedCommand) { Shape = PhotoControlShape.Square };
            // Rows are fixed in this method: 0 for photos, 1 for notes and the capture button, 2
            // for specials and 3 for the button stack. Only the column index comes from the model.
            parentGrid.Children.Add(photoOneControl, pageModel.PhotoOneColumn, 0);
            
            var photoTwoControl = new TwoPhotoControl(pageModel, pageModel.PhotoTwo, pageModel.PhotoThree, pageModel.ShouldDimPhotoThree, tappedCommand: pageModel.PhotoControlTappedCommand, longPressedCommand: pageModel.PhotoLongPressedCommand);
            parentGrid.Children.Add(photoTwoControl, pageModel.PhotoTwoColumn, 0);
            
            var photoCountButton = new PhotoCountButton(pageModel, pageModel.PhotoCountColumn, pageModel.ShouldShowPhotoCountColumn, tappedCommand: pageModel.PhotoControlTappedCommand);
            parentGrid.Children.Add(photoCountButton, pageModel.PhotoCountColumn, 0);
         
            var photoCaretButton = new PhotoCaretButton(pageModel, photoAvailableCount: pageModel.PhotoCount, pageModel.PhotoRightCaretColumn, pageModel.ShouldShowPhotoCaretColumn, tappedCommand: pageModel.PhotoControlTappedCommand);
            parentGrid.Children.Add(photoCaretButton, pageModel.PhotoRightCaretColumn, 0);

            var showroomNotes = new ShowroomNotesControl(pageModel, pageModel.PhotoNotesColumn, pageModel.ShowroomNotesTappedCommand, pageModel.FormattedShowroomNotes, pageModel.ShowroomNotesSectionTextColor, pageModel.ShouldShowShowroomNotesLinkIcon);
            parentGrid.Children.Add(showroomNotes, pageModel.PhotoNotesColumn, 1);
            
            var takePhotoButton = new TakePhotoButton(pageModel, pageModel.ScanAndSnapColumn, pageModel.ScanAndSnapTappedCommand);
            parentGrid.Children.Add(takePhotoButton, pageModel.ScanAndSnapColumn, 1);
            
            // The specials control is added only when the model reports show specials, so
            // otherwise row 2 receives no child from this method.
            if (pageModel.HasShowSpecials)
            {
                var showSpecialList = new ShowSpecialControl(pageModel, pageModel.ShowSpecialColumn, pageModel.ShowSpecials, pageModel.IsUserRegistered, pageModel.MarketId);
                parentGrid.Children.Add(showSpecialList, pageModel.ShowSpecialColumn, 2);
            }
            
            var buttonStack = new StopTouchStackLayout {Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.End, Padding = new Thickness(0,0,0,0), Spacing = 0 };

            parentGrid.Children.Add(buttonStack, 0, 3);
            // With a span of four, the stack sits across columns 0 to 3 of row 3, and
            // CenterAndExpand centres it within that width.
            Grid.SetColumnSpan(buttonStack, 4);

            var showroomCatalogButton=new ShowroomCatalogButton();
            buttonStack.Children.Add(showroomCatalogButton);
            
            // A new MarketFlyerService is created for the model's current market on every
            // binding-context change that reaches this point.
            var flyerBar = new ToggleFlyerBarControl(pageModel, pageModel.IsDebug, pageModel.IsSelectedTimeMode, pageModel.IsSelectedStandardMode, new MarketFlyerService(pageModel.CurrentMarket),pageModel.ScanAndSnapTappedCommand);
            buttonStack.Children.Add(flyerBar);

            // SpecialIndexIndicator is an element named in the XAML. Its bindable layout renders
            // one item per entry in the model's Specials.
            BindableLayout.SetItemsSource(SpecialIndexIndicator, pageModel.Specials);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The layout is corrected before the special load call is made.
            CorrectTabLayout(); 
            MessagingCenterCommands.LoadSpecial(OrientationRefresh);
        }
        
        void CorrectTabLayout() 
        {
            // For example, landscape always gives a bottom padding of 0. In portrait, a device
            // whose model string is exactly "iPhone" gets 10, and any other portrait device gets
            // 0.
            if (DeviceOrientation == WindowOrientation.Landscape)
            {
                Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, 0);

            }
            else if (Xamarin.Essentials.DeviceInfo.Model == "iPhone")
            {
                // When the bottom padding is already 10, the empty branch leaves Padding as it is,
                // so the property is not assigned again.
                if (Padding.Bottom == 10)
                {
                }
                else
                {
                    Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, 10);

                }


            }
            else
            {
                Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, 0);

            }
        }
    }
}
