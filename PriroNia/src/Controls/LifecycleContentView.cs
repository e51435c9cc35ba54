/*
 * Whenever the BindingContext changes to a BaseViewModel, this view calls its ViewIsAppearing. A
 * null context or any other type is ignored.
 */
using System;
using PriroNia.ViewModels;
using Xamarin.Forms;

namespace PriroNia.Controls
{
	public class LifecycleContentView : ContentView
	{
		public LifecycleContentView()
		{
			BindingContextChanged += LifecycleContentView_BindingContextChanged;
		}

		void LifecycleContentView_BindingContextChanged(object sender, EventArgs e)
		{
			if (BindingContext is BaseViewModel vm)
			{
				vm.ViewIsAppearing();
			}
		}
	}
}
