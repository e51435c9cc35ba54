/*
 * Defines a popup page that takes a logging service and exposes its binding context typed as
 * PhotoPopupPageModel. It also builds a data template for each photo item. The template draws the
 * item's image, sized from the page model's screen values, with a busy indicator laid over it.
 */
using Velviza.Logging;
using PriroNia.Common.Globals;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Controls;
using PriroNia.PageModels;
using Sharpnado.Tabs;
using System.Reactive;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XCT = Xamarin.CommunityToolkit;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPopupPage : BasePopupPage, INotesEditor
    {
        private readonly Velviza.Logging.ILogService _logger;

        public PhotoPopupPage(ILogService logService)
        {
            Opacity = 0d;
            _logger = logService;
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base property. The getter casts, so a binding context of any other type throws
        /// an invalid cast exception, while null comes back as null.
        /// </summary>
        public new PhotoPopupPageModel BindingContext
        {
            get
            {
                return (PhotoPopupPageModel)base.BindingContext;
            }
            set
            {
                base.BindingContext = value;
            }
        }

        /// <summary>
        /// FindAncestorBindingContext walks up the visual tree to the first ancestor whose
        /// BindingContext is a PhotoPopupPageModel. This lets template content, whose own context
        /// is a photo item, read page-level values.
        /// </summary>
        private static RelativeBindingSource PageModelSource()
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PhotoPopupPageModel));
        }

        private static DataTemplate CreatePhotoTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0d),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                var photoImage = new PhotoImage();
                photoImage.SetBinding(PhotoImage.ImageHeightRequestProperty, new Binding("ScreenHeight", source: PageModelSource()));
                photoImage.SetValue(PhotoImage.ImageMarginProperty, new Thickness(-1d, 0d, 0d, 0d));
                photoImage.SetValue(PhotoImage.ImageVerticalOptionsProperty, LayoutOptions.Start);
                photoImage.SetBinding(PhotoImage.ImageWidthRequestProperty, new Binding("PlatformSpecificScreenWidth", source: PageModelSource()));
                photoImage.SetBinding(PhotoImage.IsImageLabelVisibleProperty, new Binding("IsDebug", source: PageModelSource()));
                // "." binds the whole item, the photo, rather than one of its properties.
                photoImage.SetBinding(PhotoImage.PhotoProperty, new Binding("."));
                grid.Children.Add(photoImage);

                var activityIndicator = new ActivityIndicator();
                // Row 0 and column 0 are the same cell the image takes by default, so the
                // indicator sits on top of the image.
                Grid.SetRow(activityIndicator, 0);
                Grid.SetColumn(activityIndicator, 0);
                // The resource key must exist in the application resources and hold a Color, or
                // this line throws.
                activityIndicator.Color = (Color)Application.Current.Resources["AppDarkGreen"];
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy", source: PageModelSource()));
                activityIndicator.Scale = 2d;
                activityIndicator.HorizontalOptions = LayoutOptions.Center;
                activityIndicator.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(activityIndicator);

                return grid;
            });
        }
    }
}
