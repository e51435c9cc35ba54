/*
 * Builds the list of font glyphs for a browsing page and opens a detail page for the tapped one.
 * The constructor reads name and value pairs from VelvizaFontHelper, keeps only values that are
 * exactly one character, and turns each into a FontIconDisplay with the glyph text, its hex code
 * and its name. ItemTappedCommand passes the tapped item on to FontIconPageModel.
 */
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;

namespace PriroNia.PageModels
{
    /// <summary>
    /// Lists every glyph from VelvizaFontHelper, built once in the constructor.
    /// </summary>
    public class FontIconsPageModel : BasePageModel
    {
        ICommand itemTappedCommand;

        public FontIconsPageModel(IAppStateManager appStateManager, IConnectivity connectivityService, IExternalLoggingService externalLoggingService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            AllFontIcons = new ObservableCollection<FontIconDisplay>();

            var allValues = VelvizaFontHelper.GetAllValues();

            foreach ((string Name, string Value) in allValues)
            {
                // char.TryParse succeeds only for a one-character string, so empty values and
                // values of two or more chars, such as a surrogate pair, are silently skipped.
                if (char.TryParse(Value, out char characterValue))
                {
                    AddFontIconValue(characterValue, Name);
                }
            }

            ItemTappedCommand = new Command((object obj) =>
            {
                // The push is not awaited, and the tapped object becomes the init data that
                // FontIconPageModel.Init casts to FontIconDisplay.
                CoreMethods.PushPageModel<FontIconPageModel>(obj);
            });
        }

        /// <summary>
        /// The char arrives widened to int and is cast back for display. "X" gives uppercase hex
        /// with no padding: 'A' is 65, shown as "A" with code "41", and a code of 9 shows as "9".
        /// </summary>
        private void AddFontIconValue(int ch, string name)
        {
            FontIconDisplay display = new FontIconDisplay
            {
                FontIconValue = ((char)ch).ToString(),
                FontIconValueString = ch.ToString("X"),
                FontIconNameString = name
            };

            AllFontIcons.Add(display);
        }

        public ObservableCollection<FontIconDisplay> AllFontIcons { get; }

        public override string ScreenContext => "font icons page";

        public ICommand ItemTappedCommand
        {
            get => itemTappedCommand;
            set
            {
                if (object.Equals(itemTappedCommand, value))
                {
                    return;
                }

                itemTappedCommand = value;

                RaisePropertyChanged();
            }
        }
    }
}
