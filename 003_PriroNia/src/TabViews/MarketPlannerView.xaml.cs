using PriroNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPlannerView : LifecycleContentView
    {
        public MarketPlannerView()
        {
            InitializeComponent();
        }

        void DropGestureRecognizer_Drop(System.Object sender, Xamarin.Forms.DropEventArgs e)
        {
            // Marks the drop handled so Xamarin.Forms skips its default drop behaviour.
            e.Handled = true;
            // Only targets whose parent is a Grid get an indicator change; others are ignored.
            var parentGrid = (sender as Element)?.Parent as Grid;
            EnableStackLayoutIndicator(parentGrid, false);
        }

        private void DragGestureRecognizer_DragStarting(object sender, DragStartingEventArgs e)
        {
            var parentStackLayout = (sender as Element)?.Parent as StackLayout;
            EnableStackLayoutVisibleChildren(parentStackLayout, false);
        }

        private void DragGestureRecognizer_DropCompleted(object sender, DropCompletedEventArgs e)
        {
            var parentStackLayout = (sender as Element)?.Parent as StackLayout;
            // Undoes what DragStarting disabled.
            EnableStackLayoutVisibleChildren(parentStackLayout, true);
        }

        void DropGestureRecognizer_DragOver(System.Object sender, Xamarin.Forms.DragEventArgs e)
        {
            var parentGrid = (sender as Element)?.Parent as Grid;
            EnableStackLayoutIndicator(parentGrid, true);
        }

        void DropGestureRecognizer_DragLeave(System.Object sender, Xamarin.Forms.DragEventArgs e)
        {
            var parentGrid = (sender as Element)?.Parent as Grid;
            EnableStackLayoutIndicator(parentGrid, false);
        }

        private void EnableStackLayoutVisibleChildren(StackLayout stackLayout, bool isEnabled)
        {
            if (stackLayout != null)
            {
                stackLayout.IsEnabled = isEnabled;
                foreach (var child in stackLayout.Children)
                {
                    // Labels are set directly as well, so the dragged text greys out too.
                    if (child is Label)
                    {
                        ((Label)child).IsEnabled = isEnabled;
                    }
                }
            }

        }

        private void EnableStackLayoutIndicator(Grid parentGrid, bool isEnabled)
        {
            // Disabled grids are skipped and keep their indicator state. Each handled grid needs a
            // BoxView named "indicator", or the next lines throw.
            if (parentGrid != null && parentGrid.IsEnabled)
            {
                var indicator = (BoxView)parentGrid.FindByName("indicator");
                indicator.IsEnabled = isEnabled;
            }

        }
    }
}
