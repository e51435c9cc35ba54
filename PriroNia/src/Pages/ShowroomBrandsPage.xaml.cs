/*
 * Code-behind for a XAML page built on BaseContentPage.
 */
namespace PriroNia.Pages {
    
    
    public partial class ShowroomBrandsPage : BaseContentPage {
        
        public ShowroomBrandsPage() {
            // Builds the page from its XAML markup before the page is used.
            this.InitializeComponent();
        }
    }
}
