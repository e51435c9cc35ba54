/*
 * Shows a brand logo chosen from the BrandLogo string and exposes flags and image sources for the
 * view to bind. Each change of BrandLogo runs OnBrandLogoChanged, which picks one of three modes.
 * On Android a non-blank value uses the downloaded LogoSource. Elsewhere it builds a cached
 * BrandLogoUri. A blank value shows the default logo. Each mode sets one flag true and clears the
 * other two.
 */
using System;
using System.IO;
using System.Net;
using PriroNia.Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandImage : ContentView
    {
        /// <summary>
        /// OnBrandLogoChanged runs after the stored value changes, whether a binding or the
        /// BrandLogo setter changed it.
        /// </summary>
        public static readonly BindableProperty BrandLogoProperty = BindableProperty.Create(nameof(BrandLogo),
            typeof(string),
            typeof(BrandImage),
            default(string),
            BindingMode.OneWay,
            null,
            OnBrandLogoChanged);

        /// <summary>
        /// All three flags start false, because the null default never runs OnBrandLogoChanged.
        /// </summary>
        private bool _shouldShowUrlLogo;
        private bool _shouldShowUriLogo;
        private bool _shouldShowDefaultLogo;
        private UriImageSource _brandLogoUri;

        public static readonly BindableProperty LogoHeightProperty = BindableProperty.Create(nameof(LogoHeight),
            typeof(double),
            typeof(BrandImage),
            64.0,
            BindingMode.OneWay);

        public BrandImage()
        {
            InitializeComponent();
        }

        public string BrandLogo
        {
            get => (string)GetValue(BrandLogoProperty);
            set
            {
                // An identical string, including null to null, skips the set and both
                // notifications.
                if (string.Equals(BrandLogo, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(BrandLogoProperty, value);
                // LogoSource is derived from BrandLogo, so its listeners must read it again.
                OnPropertyChanged(nameof(LogoSource));
                OnPropertyChanged(nameof(BrandLogo));
            }
        }

        public double LogoHeight
        {
            get => (double)GetValue(LogoHeightProperty);
            set
            {
                if (LogoHeight == value)
                {
                    return;
                }

                SetValue(LogoHeightProperty, value);
                OnPropertyChanged(nameof(LogoHeight));
            }
        }

        public bool ShouldShowUrlLogo
        {
            get => _shouldShowUrlLogo;
            set
            {
                if (_shouldShowUrlLogo == value)
                {
                    return;
                }

                _shouldShowUrlLogo = value;
                OnPropertyChanged(nameof(ShouldShowUrlLogo));
            }
        }

        public bool ShouldShowUriLogo
        {
            get => _shouldShowUriLogo;
            set
            {
                if (_shouldShowUriLogo == value)
                {
                    return;
                }

                _shouldShowUriLogo = value;
                OnPropertyChanged(nameof(ShouldShowUriLogo));
            }
        }

        public bool ShouldShowDefaultLogo
        {
            get => _shouldShowDefaultLogo;
            set
            {
                if (_shouldShowDefaultLogo == value)
                {
                    return;
                }

                _shouldShowDefaultLogo = value;
                OnPropertyChanged(nameof(ShouldShowDefaultLogo));
            }
        }

        /// <summary>
        /// Every read returns a new source. WebClient downloads BrandLogo synchronously, only when
        /// the stream is opened. A null BrandLogo makes DownloadData throw at that point.
        /// </summary>
        public ImageSource LogoSource => ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(BrandLogo)));

        public UriImageSource BrandLogoUri
        {
            get => _brandLogoUri;
            set
            {
                if (Equals(_brandLogoUri, value))
                {
                    return;
                }

                _brandLogoUri = value;
                OnPropertyChanged(nameof(BrandLogoUri));
            }
        }

        /// <summary>
        /// The Android test comes first, so on Android a non-blank value never reaches the Uri
        /// branch, and BrandLogoUri keeps its previous value.
        /// </summary>
        private static void OnBrandLogoChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var brandImage = (BrandImage)bindable;
            var newUri = (string)newValue;
            
            // A non-blank logo on Android returns here and shows the URL image; a null or empty
            // logo falls through to the default icon.
            if (Device.RuntimePlatform == Device.Android && !string.IsNullOrWhiteSpace(newUri))
            {
                // URI works for Android
                brandImage.ShouldShowUrlLogo = true;
                brandImage.ShouldShowUriLogo = false;
                brandImage.ShouldShowDefaultLogo = false;
                return;
            }
            
            // Whitespace-only text counts as blank, so it shows the default logo on every
            // platform.
            if (string.IsNullOrWhiteSpace(newUri))
            {
                brandImage.ShouldShowDefaultLogo = true;
                brandImage.ShouldShowUrlLogo = false;
                brandImage.ShouldShowUriLogo = false;
                return;
            }

            // A string that is not an absolute URI makes new Uri throw, leaving the flags
            // unchanged. TimeSpan(5,0,0,0) keeps cached images valid for five days.
            brandImage.BrandLogoUri = new UriImageSource
            {
                Uri = new Uri(newUri),
                CachingEnabled = true,
                CacheValidity = new TimeSpan(5, 0, 0, 0)
            };
            
            // The new source is assigned before this flag turns true.
            brandImage.ShouldShowUriLogo = true;
            brandImage.ShouldShowUrlLogo = false;
            brandImage.ShouldShowDefaultLogo = false;
        }
    }
}
