/*
 * Declares a XAML-compiled content view with a delegate type for list-scroll handlers and a
 * constructor that loads its markup.
 */
using DynamicData;
using PriroNia.DataStorage.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupedBrandsList : ContentView
	{

		public delegate void ListScrolledEventHandler(object sender, ItemsViewScrolledEventArgs e);
	    
		public GroupedBrandsList ()
		{
			// Builds the XAML-defined children; named elements stay null until this runs.
			InitializeComponent ();
		}


    }

}
