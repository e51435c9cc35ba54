/*
 * Backs a popup for choosing a schedule date for a brand's market plan. Init takes a
 * SelectDateForBrandModel, makes sure its DateTimes list contains DateTime.MinValue, and turns
 * each entry into a DatesModel whose label is "Unscheduled" for MinValue and a weekday, month and
 * day for any other date. Saving stores the first checked date, or MinValue when none is checked,
 * through the market plan service and then closes the popup. Cancelling only closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class ScheduleDatesPopupPageModel : BaseMarketPopupPageModel
    {
        List<DatesModel> dates;
        public List<DatesModel> Dates
        {
            get => dates;
            set
            {
                if (Equals(Dates, value))
                {
                    return;
                }

                dates = value;
                RaisePropertyChanged(nameof(Dates));
            }
        }

        SelectDateForBrandModel selectedBrand;
        /// <summary>
        /// Set from Init's data; saving reads the market plan from its Brand.
        /// </summary>
        SelectDateForBrandModel SelectedBrand
        {
            get => selectedBrand;
            set
            {
                if (Equals(selectedBrand, value))
                {
                    return;
                }

                selectedBrand = value;
                RaisePropertyChanged(nameof(selectedBrand));
            }
        }

        Command saveScheduleCommand;
        public Command SaveScheduleCommand
        {
            get => saveScheduleCommand;
            set
            {
                if (Equals(saveScheduleCommand, value))
                {
                    return;
                }

                saveScheduleCommand = value;
                RaisePropertyChanged(nameof(SaveScheduleCommand));
            }
        }

        Command cancelCommand;
        public Command CancelCommand
        {
            get => cancelCommand;
            set
            {
                if (Equals(cancelCommand, value))
                {
                    return;
                }

                cancelCommand = value;
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        public override string ScreenContext { get; }

        readonly IDataService dataService;
        public ScheduleDatesPopupPageModel(
            IAppStateManager appStateManager,
            IExternalLoggingService externalLoggingService,
            IConnectivity connectivityService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager)
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
            // These handlers are async void because Command takes a plain Action, so their
            // exceptions are not returned to the caller.
            SaveScheduleCommand = new Command(SaveSchedule);
            CancelCommand = new Command(CancelPopup);
            this.dataService = dataService;
        }

        async void CancelPopup()
        {
            await PopPopupPageModel();
        }

        async void SaveSchedule()
        {
            var marketPlanService = dataService.GetMarketPlanService();

            // Takes the first checked entry in list order, so if several are checked, the earliest
            // one wins. The DateTime here is nullable, and the result is null when nothing is
            // checked.
            var dateTime =
                Dates.Where(x => x.IsChecked)
                    .Select(x => x.DateTime)
                    .FirstOrDefault();

            // MinValue is the same value that Init labels "Unscheduled", so an unchecked list
            // saves the plan as unscheduled.
            var dateTimeToUse = DateTime.MinValue;
            if (dateTime.HasValue)
            {
                dateTimeToUse = dateTime.Value;
            }
            else
            {
                dateTimeToUse = DateTime.MinValue;
            }

            marketPlanService.SaveScheduleForPlan(
                SelectedBrand.Brand.MarketPlan, dateTimeToUse);

            // Closes the popup only after the save call has returned.
            await PopPopupPageModel();
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            SelectedBrand = initData as SelectDateForBrandModel;

            // Adds to the caller's own DateTimes list rather than to a copy. The entry is
            // appended, so "Unscheduled" shows last unless the list already held it.
            if (!SelectedBrand.DateTimes.Contains(DateTime.MinValue))
            {
                SelectedBrand?.DateTimes.Add(DateTime.MinValue);
            }

            // Every other date is shown as the DayOfWeek name, a comma, the month from
            // ToShortMonthName and the day number. The list is rebuilt on each Init, so any
            // earlier check marks are lost.
            Dates = SelectedBrand.DateTimes.Select(x => new DatesModel { DateTime = x, DateString = x == DateTime.MinValue ? "Unscheduled" : $"{x.DayOfWeek.ToString()}, {x.ToShortMonthName()} {x.Day}" }).ToList();
        }
    }
}
