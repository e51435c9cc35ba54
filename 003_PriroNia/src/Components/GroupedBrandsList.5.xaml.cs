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
			InitializeComponent ();
		}

		private DataTemplate CreateJumpListItemTemplate ()
		{
			// The factory runs once per cell, giving each header its own Label and bindings.
			return new DataTemplate (() =>
			{
				var label = new Label
				{
					Margin = new Thickness (0),
					Padding = new Thickness (0),
					BackgroundColor = Color.Transparent,
					FontFamily = "SelvelixBold",
					FontSize = 9,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Color.FromHex ("#323D3B"),
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				// Height follows the list's JumpListItemHeight, so all letter headers resize
				// together when that value changes.
				label.SetBinding (VisualElement.HeightRequestProperty, new Binding ("JumpListItemHeight", source: GroupedList));
				// Shows each group's Key as the header text.
				label.SetBinding (Label.TextProperty, "Key");
				return new ViewCell { View = label };
			});
		}

    }

}
