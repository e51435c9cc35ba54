/*
 * Popup page that closes when its background is tapped, and empties the search entry whenever the
 * plain-entry effect reports its text field was cleared.
 */
using System;
using PriroNia.Effects;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectShowroomPage : BasePopupPage
    {
        public SelectShowroomPage()
        {
            InitializeComponent();

            CloseWhenBackgroundIsClicked = true;

            // Hooks the effect's clear notification to this page, so clearing also resets
            // SearchEntry's Text.
            PlainEntryEffect.TextFieldDidClear += ClearTextButtonPressed;
        }

        private void ClearTextButtonPressed(object sender, EventArgs args)
        {
            SearchEntry.Text = string.Empty;
        }
    }
}
