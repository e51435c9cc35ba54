// Stand-in for FreshMvvm's page model base (FreshBasePageModel, PageExtensions): the FreshMvvm package is not served
// here. FreshPageModelResolver fills CurrentPage, CoreMethods and PreviousPageModel, hooks the page's
// Appearing/Disappearing to ViewIsAppearing/ViewIsDisappearing and calls Init; PageWasPopped is raised when the
// page leaves a FreshNavigationContainer stack, is popped through CoreMethods, or RaisePageWasPopped is called
// (as the app's popup glue does when it pops a popup).
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the page of this page model has been popped or removed from its stack.</summary>
        public event EventHandler PageWasPopped;

        public IPageModelCoreMethods CoreMethods { get; internal set; }

        public Page CurrentPage { get; internal set; }

        /// <summary>The page model whose CoreMethods pushed this one (null for root and container pages).</summary>
        public FreshBasePageModel PreviousPageModel { get; internal set; }

        public virtual void Init(object initData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }

        public void RaisePageWasPopped()
        {
            PageWasPopped?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class PageExtensions
    {
        /// <summary>The page model bound to the page, or null.</summary>
        public static FreshBasePageModel GetModel(this Page page) => page?.BindingContext as FreshBasePageModel;
    }
}
