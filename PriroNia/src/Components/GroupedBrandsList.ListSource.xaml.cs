using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PriroNia.Controls.TappableLayouts;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupedBrandsList : ContentView
    {
		public GroupedBrandsList ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Backing BindableProperty for the ListSource property.
		/// </summary>
		/// <remarks>
		/// If this is visible at runtime, just go back and re-add the binding:
		/// <ListView ItemsSource="{Binding Source={x:Reference GroupedList}, Path=ListSource}" />
		/// </remarks>
		public static readonly BindableProperty ListSourceProperty =
			BindableProperty.Create(nameof(ListSource), typeof(IEnumerable<UIModel.VisitedBrand>), typeof(BrandsList), new ObservableCollection<UIModel.VisitedBrand>());

		/// <summary>
		/// The source backing the list.
		/// </summary>
		public IEnumerable<UIModel.VisitedBrand> ListSource
		{
			// Unless ListSource is set, this returns the property's default collection, which is
			// created once and shared by every instance of this view.
			get { return (IEnumerable<UIModel.VisitedBrand>)GetValue(ListSourceProperty); }
			set { SetValue(ListSourceProperty, value); }
		}

		/// <summary>
		/// The command to execute when an item is selected.
		/// </summary>
		public ICommand SelectBrandCommand
		{
			get => (ICommand)GetValue(SelectBrandCommandProperty);
			set => SetValue(SelectBrandCommandProperty, value);
		}

		/// <summary>
		/// The backing BindableProperty for the ItemSelected command.
		/// </summary>
		public static readonly BindableProperty SelectBrandCommandProperty =
			BindableProperty.Create(nameof(SelectBrandCommand), typeof(ICommand), typeof(GroupedBrandsList));


		/// <summary>
		/// Backing BindableProperty for the EnableFooter property.
		/// </summary>
		public static readonly BindableProperty EnableFooterProperty =
			BindableProperty.Create(nameof(EnableFooter), typeof(bool), typeof(GroupedBrandsList));

		/// <summary>
		/// Indicates if the plan status in the footer should be shown.
		/// </summary>
		public bool EnableFooter
		{
			get => (bool)GetValue(EnableFooterProperty);
			set => SetValue(EnableFooterProperty, value);
		}

    }
}
