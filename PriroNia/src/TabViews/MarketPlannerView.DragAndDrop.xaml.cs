/*
 * Code-behind for the market planner tab view: the constructor builds the XAML-defined layout,
 * then takes its view model from the FreshMvvm IoC container and uses it as the binding context
 * for the view's bindings.
 */
using FreshMvvm;
using PriroNia.Controls;
using PriroNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPlannerView : LifecycleContentView
    {
        public MarketPlannerView()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the controls built from XAML already exist
            // and inherit this context.
            BindingContext = FreshIOC.Container.Resolve<MarketPlannerViewModel>();
        }

        private void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
        {
        }

        private void DragGestureRecognizer_DropCompleted(object sender, DropCompletedEventArgs e)
        {
        }

        private void DropGestureRecognizer_DragLeave(object sender, DragEventArgs e)
        {
        }

        private void DropGestureRecognizer_DragOver(object sender, DragEventArgs e)
        {
        }

        private void DropGestureRecognizer_Drop(object sender, DropEventArgs e)
        {
        }
    }
}
