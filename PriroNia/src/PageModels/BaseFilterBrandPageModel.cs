/*
 * Base for filter popups opened from the brand directory. It keeps the parent
 * BrandDirectoryViewModel passed as init data and forwards apply and deselect actions to it,
 * tagged with the subclass's FilterPillName. It also offers bindable colors and flags for the
 * action and clear buttons, which subclasses switch through the two enabled-state helpers.
 */
using System;
using System.Threading.Tasks;

using MvvmHelpers.Commands;
using Xamarin.Forms;

using PriroNia.Interfaces;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.ViewModels;

using PriroNia.Models;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Models;
using PriroNia.Helpers;

namespace PriroNia.PageModels
{
    public abstract class BaseFilterBrandPageModel : BasePopupPageModel
    {
        /// <summary>
        /// Shared with subclasses; this class only stores it.
        /// </summary>
        protected readonly IFilteringHelperService filteringHelperService;

        private BrandDirectoryViewModel _ParentViewModel;
        private AsyncCommand _ActionCommand;
        private AsyncCommand _DeSelectFilterPillCommand;
        private Color _ActionButtonBackgroundColor;
        private Color _ActionButtonTextColor;
        private Color _ClearButtonTextColor;
        private bool _HasPreviousChanges;
        private bool _AllowClear;
        private bool _AllowApply;

        protected BaseFilterBrandPageModel(
            IFilteringHelperService filteringHelperService,
            IAppStateManager appStateManager,
            IExternalLoggingService externalLoggingService,
            IConnectivity connectivityService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            this.filteringHelperService = filteringHelperService;

            // Both commands route to the same parent method and differ only in the Deselect flag.
            this.ActionCommand = new AsyncCommand(this.OnActionCommandAsync);
            this.DeSelectFilterPillCommand = new AsyncCommand(this.DeselectFilterPill);
            // A filter popup opens busy: the toggle in its Init clears this and loads the filters.
            this.IsBusy = true;
        }

        #region Lifecycle Methods

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be the BrandDirectoryViewModel that opened the popup; the cast throws
            // for any other type, and a null argument makes the next line throw when it reads
            // BuyerMarket.
            this.ParentViewModel = (BrandDirectoryViewModel)initData;
            // Screen analytics carry the parent's market, so ParentViewModel must be set before
            // this call.
            this.AnalyticsService.TrackScreenMarketInfo(this.ScreenContext, this.ParentViewModel.BuyerMarket);
        }

        #endregion

        #region Actions

        private async Task OnActionCommandAsync()
        {
            // The parent decides what applying means; FilterPillName tells it which filter sent
            // the action.
            await this.ParentViewModel.OnFilterActionCommand(new FilterActionArgs { FilterName = this.FilterPillName });
        }

        private async Task DeselectFilterPill()
        {
            // Same call as ActionCommand but with Deselect set, so the parent can remove this
            // filter's pill.
            await this.ParentViewModel.OnFilterActionCommand(new FilterActionArgs { FilterName = this.FilterPillName, Deselect = true });
        }

        #endregion

        #region Action and Clear Button Color Updates

        /// <summary>
        /// Enabled uses the AppDarkGreen resource with white text; disabled uses the grey button
        /// background with light text. The keys must resolve to Color values in the application
        /// resources, or the cast fails.
        /// </summary>
        protected void SetActionButtonEnabledState(bool isEnabled)
        {
            if (isEnabled)
            {
                this.ActionButtonBackgroundColor = (Color)Application.Current.Resources["AppDarkGreen"];
                this.ActionButtonTextColor = Color.White;
            }
            else
            {
                this.ActionButtonBackgroundColor = (Color)Application.Current.Resources["ButtonLightGreyBackground"];
                this.ActionButtonTextColor = (Color)Application.Current.Resources["TextColorLight"];
            }
        }

        /// <summary>
        /// Only the text color changes for the clear button: AppDarkGreen when enabled and
        /// TextColorLight when not.
        /// </summary>
        protected void SetClearButtonEnabledState(bool isEnabled)
        {
            if (isEnabled)
            {
                this.ClearButtonTextColor = (Color)Application.Current.Resources["AppDarkGreen"];
            }
            else
            {
                this.ClearButtonTextColor = (Color)Application.Current.Resources["TextColorLight"];
            }
        }

        #endregion

        #region Properties and Commands

        /// <summary>
        /// Identifies this filter to the parent in both the action and the deselect arguments.
        /// </summary>
        public abstract string FilterPillName { get; }

        /// <summary>
        /// Protected because only subclasses talk to the parent; it is assigned in Init.
        /// </summary>
        protected BrandDirectoryViewModel ParentViewModel
        {
            get => this._ParentViewModel;
            set
            {
                if (Equals(this._ParentViewModel, value))
                {
                    return;
                }

                this._ParentViewModel = value;
                this.RaisePropertyChanged(nameof(this.ParentViewModel));
            }
        }

        public AsyncCommand ActionCommand
        {
            get => this._ActionCommand;
            set
            {
                if (Equals(this._ActionCommand, value))
                {
                    return;
                }

                this._ActionCommand = value;
                this.RaisePropertyChanged(nameof(this.ActionCommand));
            }
        }

        public AsyncCommand DeSelectFilterPillCommand
        {
            get => this._DeSelectFilterPillCommand;
            set
            {
                if (Equals(this._DeSelectFilterPillCommand, value))
                {
                    return;
                }

                this._DeSelectFilterPillCommand = value;
                this.RaisePropertyChanged(nameof(this.DeSelectFilterPillCommand));
            }
        }

        public Color ActionButtonBackgroundColor
        {
            get => this._ActionButtonBackgroundColor;
            set
            {
                if (this._ActionButtonBackgroundColor == value)
                {
                    return;
                }

                this._ActionButtonBackgroundColor = value;
                this.RaisePropertyChanged(nameof(this.ActionButtonBackgroundColor));
            }
        }

        public Color ActionButtonTextColor
        {
            get => this._ActionButtonTextColor;
            set
            {
                if (this._ActionButtonTextColor == value)
                {
                    return;
                }

                this._ActionButtonTextColor = value;
                this.RaisePropertyChanged(nameof(this.ActionButtonTextColor));
            }
        }

        public Color ClearButtonTextColor
        {
            get => this._ClearButtonTextColor;
            set
            {
                if (this._ClearButtonTextColor == value)
                {
                    return;
                }

                this._ClearButtonTextColor = value;
                this.RaisePropertyChanged(nameof(this.ClearButtonTextColor));
            }
        }

        /// <summary>
        /// This class only stores HasPreviousChanges, AllowClear and AllowApply and raises change
        /// for them; subclasses decide their values.
        /// </summary>
        public bool HasPreviousChanges
        {
            get => this._HasPreviousChanges;
            set
            {
                if (this._HasPreviousChanges == value)
                {
                    return;
                }

                this._HasPreviousChanges = value;
                this.RaisePropertyChanged(nameof(this.HasPreviousChanges));
            }
        }


        public bool AllowClear
        {
            get => this._AllowClear;
            set
            {
                if (this._AllowClear == value)
                {
                    return;
                }

                this._AllowClear = value;
                this.RaisePropertyChanged(nameof(this.AllowClear));
            }
        }

        public bool AllowApply
        {
            get => this._AllowApply;
            set
            {
                if (this._AllowApply == value)
                {
                    return;
                }

                this._AllowApply = value;
                this.RaisePropertyChanged(nameof(this.AllowApply));
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Virtual so subclasses can add their own cancel steps; the base version treats the popup
        /// as popped, passing itself as sender with empty event args.
        /// </summary>
        public virtual void CancelFilter()
        {
            this.HandlePageWasPopped(this, EventArgs.Empty);
        }

        #endregion
    }
}
