/*
 * Backs a popup that shows a title, message, sub-message, icon and up to two buttons. Init pulls a
 * MessageParams out of the PopupParams it is given, copies its texts into the bindable properties,
 * and chooses a one- or two-button layout from how many button labels are not blank. It wraps the
 * supplied button actions in Commands and reports an analytics event when a title is present. Each
 * property setter raises a change notification only when the new value differs from the stored
 * one. Init does its work once per instance.
 */
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class MessagePopupPageModel : BasePopupPageModel
    {
        /// <summary>
        /// Set before base.Init runs, so any later call to Init returns at once, even if the first
        /// call threw partway through.
        /// </summary>
        bool hasInitStarted;

        string title;
        string message;
        string subMessage;
        string fontIcon;
        string optionStartButtonText;
        string optionEndButtonText;
        string singleButtonText;
        bool isOneButtonLayoutVisible;
        bool isTwoButtonLayoutVisible;
        Color optionStartButtonTextColor;
        Color optionEndButtonTextColor;
        Command optionStartButtonCommand;
        Command optionEndButtonCommand;

        /// <summary>
        /// Holds no state of its own; every injected service is handed to the base class.
        /// </summary>
        public MessagePopupPageModel(
            IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) 
            : base(
                appStateManager, 
                externalLoggingService, 
                connectivityService, 
                appServices, 
                analyticsService, 
                dataService, 
                userPreferences,
                reviewService,
                storageManager)
        {

        }

        /// <summary>
        /// Init also passes this as the analytics event category, so changing it changes how
        /// tracked popup events are grouped.
        /// </summary>
        public override string ScreenContext => "message popup page";

        public string Title
        {
            get => title;
            set
            {
                // Ordinal comparison, so texts that differ only in case or culture still notify;
                // setting null over null is ignored.
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }
                title = value;
                RaisePropertyChanged();
            }
        }

        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                {
                    return;
                }
                message = value;
                RaisePropertyChanged();
            }
        }

        public string SubMessage
        {
            get => subMessage;
            set
            {
                if (string.Equals(subMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                subMessage = value;
                RaisePropertyChanged();
            }
        }

        public string FontIcon
        {
            get => fontIcon;
            set
            {
                if (string.Equals(fontIcon, value, StringComparison.Ordinal))
                {
                    return;
                }
                fontIcon = value;
                RaisePropertyChanged();
            }
        }

        public string OptionStartButtonText
        {
            get => optionStartButtonText;
            set
            {
                if (string.Equals(optionStartButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                optionStartButtonText = value;
                RaisePropertyChanged();
            }
        }

        public string OptionEndButtonText
        {
            get => optionEndButtonText;
            set
            {
                if (string.Equals(optionEndButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                optionEndButtonText = value;
                RaisePropertyChanged();
            }
        }

        public string SingleButtonText
        {
            get => singleButtonText;
            set
            {
                if (string.Equals(singleButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                singleButtonText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Init sets this and IsTwoButtonLayoutVisible together; with no button labels both are
        /// false and neither layout shows.
        /// </summary>
        public bool IsOneButtonLayoutVisible
        {
            get => isOneButtonLayoutVisible;
            set
            {
                if (isOneButtonLayoutVisible == value)
                {
                    return;
                }
                isOneButtonLayoutVisible = value;
                RaisePropertyChanged();
            }
        }
        public bool IsTwoButtonLayoutVisible
        {
            get => isTwoButtonLayoutVisible;
            set
            {
                if (isTwoButtonLayoutVisible == value)
                {
                    return;
                }
                isTwoButtonLayoutVisible = value;
                RaisePropertyChanged();
            }
        }

        public Color OptionStartButtonTextColor
        {
            get => optionStartButtonTextColor;
            set
            {
                // Color is a value type, so this compares the colour components rather than
                // references.
                if (optionStartButtonTextColor == value)
                {
                    return;
                }
                optionStartButtonTextColor = value;
                RaisePropertyChanged();
            }
        }

        public Color OptionEndButtonTextColor
        {
            get => optionEndButtonTextColor;
            set
            {
                if (optionEndButtonTextColor == value)
                {
                    return;
                }
                optionEndButtonTextColor = value;
                RaisePropertyChanged();
            }
        }

        public Command OptionStartButtonCommand
        {
            get => optionStartButtonCommand;
            set
            {
                // A null command leaves the start button bound to no action.
                if (Equals(optionStartButtonCommand, value))
                {
                    return;
                }
                optionStartButtonCommand = value;
                RaisePropertyChanged();
            }
        }

        public Command OptionEndButtonCommand
        {
            get => optionEndButtonCommand;
            set
            {
                if (Equals(optionEndButtonCommand, value))
                {
                    return;
                }
                optionEndButtonCommand = value;
                RaisePropertyChanged();
            }
        }

        public override void Init(object initData)
        {
            // Repeat calls are ignored, so a popup instance cannot be re-initialised with new
            // parameters.
            if (hasInitStarted)
            {
                return;
            }
            hasInitStarted = true;

            base.Init(initData);

            // If initData is not a PopupParams carrying a MessageParams, nothing is copied and
            // every property keeps its default, so both button layouts stay hidden.
            if (initData is PopupParams popupParams &&
                popupParams.initData is MessageParams messageParams)
            {
                Title = messageParams.Title;
                Message = messageParams.Message;
                SubMessage = messageParams.SubMessage;
                FontIcon = messageParams.FontIcon;
                OptionStartButtonText = messageParams.ButtonStartName;
                OptionEndButtonText = messageParams.ButtonEndName;

                // Counts labels that are not blank. Start "OK" with end "" gives 1 and the
                // one-button layout; start "Yes" with end "No" gives 2; whitespace-only labels
                // count as absent.
                int buttonCount = 0;
                if (!string.IsNullOrWhiteSpace(OptionStartButtonText))
                {
                    // In the one-button layout the start label wins over the end label.
                    SingleButtonText = OptionStartButtonText;

                    buttonCount++;

                    // A label may appear without an action; the command is only created when the
                    // caller supplied one.
                    if (messageParams.ButtonStartCommand != null)
                    {
                        OptionStartButtonCommand = new Command(messageParams.ButtonStartCommand);
                    }
                }

                if (!string.IsNullOrWhiteSpace(OptionEndButtonText))
                {
                    // If a start label was counted, SingleButtonText already holds it and is not
                    // blank, so this branch only fills it when the end label is the sole button.
                    if (string.IsNullOrEmpty(SingleButtonText))
                    {
                        SingleButtonText = OptionEndButtonText;
                    }

                    buttonCount++;

                    if (messageParams.ButtonEndCommand != null)
                    {
                        OptionEndButtonCommand = new Command(messageParams.ButtonEndCommand);
                    }
                }

                // Any count other than 1 or 2, which here can only be 0, shows neither layout.
                IsOneButtonLayoutVisible = buttonCount == 1;
                IsTwoButtonLayoutVisible = buttonCount == 2;
                // Both button text colours are fixed to black on every successful Init, replacing
                // anything set earlier.
                OptionStartButtonTextColor = Color.Black;
                OptionEndButtonTextColor = Color.Black;

                // Only popups with a non-null title are tracked; an empty title still produces an
                // event.
                if (Title != null)
                {
                    // Each key is added only when its value is non-null, so the event carries
                    // between zero and three entries.
                    var trackData = new Dictionary<string, object>();
                    if (Message != null)
                    {
                        trackData.Add("Message", Message);
                    }
                    if (SubMessage != null)
                    {
                        trackData.Add("SubMessage", SubMessage);
                    }
                    if (messageParams.ExtraInfo != null)
                    {
                        trackData.Add("ExtraInfo", messageParams.ExtraInfo);
                    }
                    // The title is used as the event name under the screen context, so popups with
                    // the same title are reported together however their messages differ.
                    AnalyticsService.TrackEvent(ScreenContext, Title, trackData);
                }
            }
        }
    }
}
