using PriroNia.Interfaces;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryFilterBrandPage : BasePopupPage, IHasListView
    {
        public CategoryFilterBrandPage() => InitializeComponent();
        /// <summary>
        /// Exposes the XAML-declared listView so code holding the page as IHasListView can reach
        /// the list control.
        /// </summary>
        public Xamarin.Forms.ListView ListView { get { return listView; } }
        

        #region Methods

        protected override void OnBindingContextChanged()
        {
            // A binding context that does not implement IHasListViewModel is left alone, so the
            // page still works with other view models.
            if (BindingContext is IHasListViewModel bContext)
            {
                // The view model gets this page, not the ListView itself.
                bContext.TheListView = this;
            }

            base.OnBindingContextChanged();

        }

        /// <summary>
        /// Adds nothing to the base animation.
        /// </summary>
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }
        #endregion
    }
}
