/*
 * Backs a popup that shows a brand exhibitor's description, categories, contact name, phone, email
 * and social links, and handles taps on them. Init receives a Brand, looks up the brands for its
 * market and exhibitor core brand, and fills the page from the first one through SetupPage. It
 * then subscribes so that each later update to that brand list runs SetupPage again with the first
 * updated item. SetupPage also sets the private isCallEnabled and isEmailEnabled flags that gate
 * the phone and email commands, and the Exhibitor from Init supplies the showroom name that phone,
 * email and share taps record in analytics.
 */
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class ContactInfoPopupPageModel : BasePopupPageModel
    {
        /// <summary>
        /// Kept only so Init can reach the brand service.
        /// </summary>
        readonly IDataService dataService;

        Brand exhibitor;

        /// <summary>
        /// Set by SetupPage from the trimmed phone and read only by OnTouchedPhone; a change to it
        /// calls no RaisePropertyChanged, so the view cannot bind to it.
        /// </summary>
        bool isCallEnabled;

        /// <summary>
        /// Set by SetupPage from the trimmed email and read only by OnTouchedEmail; like
        /// isCallEnabled, it is a gate and not a bound value.
        /// </summary>
        bool isEmailEnabled;

        /// <summary>
        /// Brand passed to Init. TrackContactInfoClick reads its Name, so the phone, email and
        /// share commands expect Init to have run with a Brand.
        /// </summary>
        Brand Exhibitor
        {
            get => exhibitor;
            set
            {
                if (Equals(exhibitor, value))
                {
                    return;
                }

                exhibitor = value;

                RaisePropertyChanged();
            }
        }

        ObservableCollection<ShareOption> shareOptions;
        /// <summary>
        /// The comparison is by reference, so the fresh collection that SetupPage builds on each
        /// run always replaces the old one and is announced.
        /// </summary>
        public ObservableCollection<ShareOption> ShareOptions
        {
            get => shareOptions;
            private set
            {
                if (Equals(ShareOptions, value))
                {
                    return;
                }

                shareOptions = value;

                RaisePropertyChanged();
            }
        }

        public AsyncCommand<string> CallTappedCommand { get; }

        public AsyncCommand<string> EmailTappedCommand { get; }

        public AsyncCommand<string> LabelTappedCommand { get; }

        public AsyncCommand<ShareOption> ShareSelectedCommand { get; }

        bool isSocialMediaSectionVisible;
        public bool IsSocialMediaSectionVisible
        {
            get => isSocialMediaSectionVisible;
            private set
            {
                if (isSocialMediaSectionVisible == value)
                {
                    return;
                }

                isSocialMediaSectionVisible = value;

                RaisePropertyChanged();
            }
        }

        bool shouldShowDescriptionSection;
        public bool ShouldShowDescriptionSection
        {
            get => shouldShowDescriptionSection;
            set
            {
                if (shouldShowDescriptionSection == value)
                {
                    return;
                }

                shouldShowDescriptionSection = value;

                RaisePropertyChanged();
            }
        }

        bool shouldShowCategorySection;
        public bool ShouldShowCategorySection
        {
            get => shouldShowCategorySection;
            set
            {
                if (shouldShowCategorySection == value)
                {
                    return;
                }

                shouldShowCategorySection = value;

                RaisePropertyChanged();
            }
        }

        bool shouldShowCopyEmail;
        public bool ShouldShowCopyEmail
        {
            get => shouldShowCopyEmail;
            private set
            {
                if (shouldShowCopyEmail == value)
                {
                    return;
                }

                shouldShowCopyEmail = value;

                RaisePropertyChanged();
            }
        }

        bool isSuccessIndicatorVisible;
        public bool IsSuccessIndicatorVisible
        {
            get => isSuccessIndicatorVisible;
            set
            {
                if (isSuccessIndicatorVisible == value)
                {
                    return;
                }

                isSuccessIndicatorVisible = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Used as the screen name in the navigation and click events this class sends to
        /// AnalyticsService.
        /// </summary>
        public override string ScreenContext => "contact info popup";

        string contactName;
        public string ContactName
        {
            get => contactName;
            set
            {
                if (string.Equals(contactName, value, StringComparison.Ordinal))
                {
                    return;
                }

                contactName = value;

                RaisePropertyChanged();
            }
        }

        string contactPhone;
        public string ContactPhone
        {
            get => contactPhone;
            set
            {
                if (string.Equals(contactPhone, value, StringComparison.Ordinal))
                {
                    return;
                }

                contactPhone = value;

                RaisePropertyChanged();
            }
        }

        string contactEmail;
        public string ContactEmail
        {
            get => contactEmail;
            set
            {
                if (string.Equals(contactEmail, value, StringComparison.Ordinal))
                {
                    return;
                }

                contactEmail = value;

                RaisePropertyChanged();
            }
        }

        ContactInfo contactInfo;
        public ContactInfo ContactInfo
        {
            get => contactInfo;
            set
            {
                if (Equals(contactInfo, value))
                {
                    return;
                }

                contactInfo = value;

                RaisePropertyChanged();
            }
        }

        string showroomDescription;
        public string ShowroomDescription
        {
            get => showroomDescription;
            set
            {
                if (string.Equals(showroomDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                showroomDescription = value;

                RaisePropertyChanged();
            }
        }

        string emailSubject;
        /// <summary>
        /// Private and set from the brand name in SetupPage; OnTouchedEmail uses it as the subject
        /// of the composed message.
        /// </summary>
        string EmailSubject
        {
            get => emailSubject;
            set
            {
                if (string.Equals(emailSubject, value, StringComparison.Ordinal))
                {
                    return;
                }

                emailSubject = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Get-only, so SetupPage clears and refills this same instance on each run instead of
        /// swapping it.
        /// </summary>
        public ObservableCollection<BrandCategory> Categories { get; } = new ObservableCollection<BrandCategory>();

        public ContactInfoPopupPageModel(IConnectivity connectivityService, IExternalLoggingService externalLoggingService, IAppServices appServices, IAppStateManager appStateManager, IDataService dataService, IAnalyticsService analyticsService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            this.dataService = dataService;

            CallTappedCommand = new AsyncCommand<string>(OnTouchedPhone);
            EmailTappedCommand = new AsyncCommand<string>(OnTouchedEmail);
            ShareSelectedCommand = new AsyncCommand<ShareOption>(OnShareSelected);
            LabelTappedCommand = new AsyncCommand<string>(OnTouchedLabelText);
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The cast yields null for anything that is not a Brand, and the method then returns
            // with every display property left unset.
            Exhibitor = initData as Brand;

            if (Exhibitor == null)
            {
                return;
            }

            AnalyticsService.TrackBrandScreenNavigation(ScreenContext, Exhibitor);

            IBrandService brandService = dataService.GetBrandService();

            // ShownBy is dereferenced without a null check here, so the Brand passed in must carry
            // one.
            IList<Brand> brands = brandService.GetBrandsForMarketAndExhibitor(Exhibitor.MarketId, Exhibitor.ShownBy.ExhibitorCoreBrandId);

            // With no brands the method returns before subscribing, so the page stays empty and
            // never refreshes from later updates.
            if (brands.Count == 0)
            {
                return;
            }

            // Only the first brand is shown even when the lookup returns several.
            SetupPage(brands.FirstOrDefault());

            // Subscribed after the first setup, so the initial content never waits on an update.
            brandService.BrandsForMarketAndExhibitorUpdated += BrandService_BrandsForMarketAndExhibitorUpdated;
        }

        void BrandService_BrandsForMarketAndExhibitorUpdated(object sender, DataStorage.Events.DataUpdatedExEventArgs<Brand> e)
        {
            // An empty update is ignored and the current content stays on screen.
            if (e.UpdatedItems.Count == 0)
            {
                return;
            }

            SetupPage(e.UpdatedItems.FirstOrDefault());
        }

        void SetupPage(Brand brand)
        {
            // The description is replaced only when CompanyInformation exists; otherwise the value
            // from an earlier run stays, and the description flag below is computed from it.
            if (brand != null && brand.ShownBy.CompanyInformation != null)
            {
                ShowroomDescription = brand.ShownBy.CompanyInformation.CompleteDescription;
            }

            Categories.Clear();

            // Blank entries are skipped: categories of "Rugs", " ", null and "Lamps" give two
            // BrandCategory items, so ShouldShowCategorySection becomes true.
            if (brand != null && brand.Categories != null && brand.Categories.Count > 0)
            {
                foreach (string category in brand.Categories)
                {
                    if (string.IsNullOrWhiteSpace(category))
                    {
                        continue;
                    }

                    Categories.Add(new BrandCategory() { Name = category });
                }
            }

            ShouldShowCategorySection = Categories.Count > 0;
            ShouldShowDescriptionSection = !string.IsNullOrWhiteSpace(ShowroomDescription);

            // Values are trimmed before use; when brand is null the null-conditional chain makes
            // each of them null.
            ContactName = brand?.ShownBy.ContactInfo?.ContactName?.Trim();
            ContactPhone = brand?.ShownBy.ContactInfo?.Telephone?.Trim();

            // The check runs on the trimmed value, so a stored phone of "   " trims to "" and
            // leaves calling disabled.
            isCallEnabled = !String.IsNullOrEmpty(ContactPhone);

            ContactEmail = brand?.ShownBy.ContactInfo?.Email?.Trim();

            isEmailEnabled = !String.IsNullOrEmpty(ContactEmail);

            EmailSubject = brand?.Name;

            ContactInfo = brand?.ShownBy.ContactInfo;

            // Options are added in a fixed order (twitter, facebook, pinterest, youtube,
            // instagram, snapchat), skipping null or empty URLs; a brand with only Twitter and
            // Instagram URLs gets two entries, Twitter first.
            List<ShareOption> shareOptions = new List<ShareOption>();

            if (!string.IsNullOrEmpty(brand?.ShownBy.ContactInfo?.TwitterUrl))
            {
                shareOptions.Add(new ShareOption(ShareDescription.twitter, brand?.ShownBy.ContactInfo?.TwitterUrl));
            }

            if (!string.IsNullOrEmpty(brand?.ShownBy.ContactInfo?.FacebookUrl))
            {
                shareOptions.Add(new ShareOption(ShareDescription.facebook, brand?.ShownBy.ContactInfo?.FacebookUrl));
            }

            if (!string.IsNullOrEmpty(brand?.ShownBy.ContactInfo?.PinterestUrl))
            {
                shareOptions.Add(new ShareOption(ShareDescription.pintrest, brand?.ShownBy.ContactInfo?.PinterestUrl));
            }

            if (!string.IsNullOrEmpty(brand?.ShownBy.ContactInfo?.YoutubeUrl))
            {
                shareOptions.Add(new ShareOption(ShareDescription.youtube, brand?.ShownBy.ContactInfo?.YoutubeUrl));
            }

            if (!string.IsNullOrEmpty(brand?.ShownBy.ContactInfo?.InstagramUrl))
            {
                shareOptions.Add(new ShareOption(ShareDescription.instagram, brand?.ShownBy.ContactInfo?.InstagramUrl));
            }

            if (!string.IsNullOrEmpty(brand?.ShownBy.ContactInfo?.SnapchatUrl))
            {
                shareOptions.Add(new ShareOption(ShareDescription.snapchat, brand?.ShownBy.ContactInfo?.SnapchatUrl));
            }

            ShareOptions = new ObservableCollection<ShareOption>(shareOptions);

            IsSocialMediaSectionVisible = ShareOptions.Count > 0;

            // Uses the same test as isEmailEnabled, so the copy option shows exactly when tapping
            // the email is allowed.
            ShouldShowCopyEmail = !string.IsNullOrEmpty(ContactEmail);
        }

        async Task OnShareSelected(ShareOption arg)
        {
            // The click is tracked before the URL is checked, so a tap on an option with an empty
            // URL is still recorded.
            TrackContactInfoClick(arg.SharingType.ToString());

            if (string.IsNullOrEmpty(arg.urlStr))
            {
                return;
            }

            try
            {
                // Only FeatureNotSupportedException is handled; any other failure from opening the
                // browser propagates out of the command.
                await Xamarin.Essentials.Browser.OpenAsync(arg.urlStr, BrowserLaunchMode.SystemPreferred);
            }
            catch (FeatureNotSupportedException exc)
            {
                string message = "Unable to open link.";

                // The alert is awaited before the exception is logged, together with the message
                // and the URL.
                await CoreMethods.DisplayAlert(string.Empty, message, "OK");

                this.ExternalLoggingService.RecordHandledException(exc, new Dictionary<string, string>
                {
                    { "message" , message },
                    { "url", arg.urlStr }
                });
            }
        }

        async Task OnTouchedPhone(string phoneNumber)
        {
            // The gate comes from the phone that SetupPage stored, while the number that is
            // dialled is the command parameter passed by the view.
            if (isCallEnabled)
            {
                try
                {
                    // Tracking sits inside the try, so a failure while tracking also lands in the
                    // general catch and shows its message.
                    TrackContactInfoClick("phone");

                    PhoneDialer.Open(phoneNumber);
                }
                catch (ArgumentNullException exc)
                {
                    // Specific catches come before the general one, so a null number and a missing
                    // dialer each get their own alert text.
                    RecordHandleException(exc);

                    await this.CoreMethods.DisplayAlert("Error", "Number was null or white space.", "ok");
                }
                catch (FeatureNotSupportedException exc)
                {
                    RecordHandleException(exc);
                    await this.CoreMethods.DisplayAlert("Error", "Phone Dialer is not supported on this device.", "ok");
                }
                catch (Exception exc)
                {
                    RecordHandleException(exc);
                    await this.CoreMethods.DisplayAlert("Error", exc.Message, "ok");
                }
            }
            else
            {
                return;
            }
        }

        async Task OnTouchedEmail(string emailAddress)
        {
            // Gated the same way as the phone: the flag comes from SetupPage, while the recipient
            // is the command parameter.
            if (isEmailEnabled)
            {
                try
                {
                    TrackContactInfoClick("email");

                    // The subject is the brand name stored by SetupPage, and the single recipient
                    // is the tapped address.
                    var message = new EmailMessage
                    {
                        Subject = EmailSubject,
                        To = { emailAddress }
                    };

                    await Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException exc)
                {
                    RecordHandleException(exc);
                    await this.CoreMethods.DisplayAlert("Error", "Email is not supported on this device.", "ok");
                }
                catch (Exception exc)
                {
                    RecordHandleException(exc);
                    await this.CoreMethods.DisplayAlert("Error", exc.Message, "ok");
                }
            }
            else
            {
                return;
            }
        }

        async Task OnTouchedLabelText(string text)
        {
            // Null or empty text is ignored, but whitespace-only text is still copied.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            await Clipboard.SetTextAsync(text);

            // The indicator shows for 1000 ms. Overlapping taps share the one flag: taps at 0 ms
            // and 500 ms both set it, and the first delay hides it at 1000 ms, so the second tap's
            // indicator lasts only 500 ms.
            IsSuccessIndicatorVisible = true;

            await Task.Delay(1000);

            IsSuccessIndicatorVisible = false;
        }

        void TrackContactInfoClick(string contactType)
        {
            // Reads Exhibitor.Name, so Init must have set Exhibitor before any tracked tap.
            Dictionary<string, object> extraData = new Dictionary<string, object>
            {
                { "showroom name", Exhibitor.Name },
                { "contact type", contactType }
            };

            AnalyticsService.TrackEvent(ScreenContext, "brand contact clicked", extraData);
        }
    }
}
