/*
 * Registers the page with the app-state manager as its tabbed view manager, so other code can
 * change tabs through SetSelectedTabIndex. Title and TitleOpacity forward to the title view and
 * raise change notifications only when the value differs.
 */
using System;
using FreshMvvm;
using PriroNia.Interfaces;
using PriroNia.Models;
using Sharpnado.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeTabbedPage : BaseContentPage, ITabbedViewManager
    {
        public MarketHomeTabbedPage()
        {
            InitializeComponent();
            // Registration follows InitializeComponent, so calls through the manager find TabHost
            // and Switcher already created.
            FreshIOC.Container.Resolve<IAppStateManager>().TabbedViewManager = this;
            
            Switcher.SelectedIndex = 0;
        }

        #region Properties
        public string Title
        {
            get => TitleView.Title;
            set
            {
                // Ordinal comparison; an unchanged title skips both the update and the
                // notification.
                if (string.Equals(Title, value, StringComparison.Ordinal))
                {
                    return;
                }

                TitleView.Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public double TitleOpacity
        {
            get => TitleView.Opacity;
            set
            {
                if (TitleOpacity == value)
                {
                    return;
                }

                TitleView.Opacity = value;
                OnPropertyChanged(nameof(TitleOpacity));
            }
        }
        #endregion Properties
        public void SetSelectedTabIndex(TabbedViewIndices index)
        {
            // Both controls get the same enum-cast index so the tab strip and the shown content
            // stay aligned, e.g. value 1 selects the second tab and the second view.
            TabHost.SelectedIndex = (int)index;
            Switcher.SelectedIndex = (int)index;
        }
    }
}
