/*
 * Forwards a CollectionView's scroll events to a bindable ICommand, passing the scroll event args
 * as the command parameter. Attaching stores the view and subscribes to its BindingContextChanged
 * and Scrolled events, and detaching reverses both. The behavior copies the view's binding context
 * onto itself, so Command can bind to the same view model as the view.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PriroNia.Behaviors
{
    public class CollectionViewScrolledBehavior : Behavior<CollectionView>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(CollectionViewScrolledBehavior));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                // Returning early on an equal value avoids raising PropertyChanged when nothing
                // changed.
                if(Equals(Command, value)) {return;}
                SetValue(CommandProperty, value);
                OnPropertyChanged();
            }
        }
        
        private CollectionView _associatedObject;

        public CollectionView AssociatedObject
        {
            get{ return _associatedObject;}
            private set
            {
                if(Equals(_associatedObject, value)){ return;}
                _associatedObject = value;
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(CollectionView bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.Scrolled += OnScrolled;
        }

        protected override void OnDetachingFrom(CollectionView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            // Unsubscribing keeps scroll events from reaching the command after the behavior is
            // removed.
            bindable.Scrolled -= OnScrolled;
            AssociatedObject = null;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            // Behaviors do not inherit the attached view's binding context, so it is copied here.
            BindingContext = AssociatedObject?.BindingContext;
        }

        private void OnScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // With no command bound, scrolls are ignored; CanExecute receives the same event args
            // that Execute gets.
            if(Command == null) { return;}
            if (Command.CanExecute(e))
            {
                Command.Execute(e);
            }
        }
    }
}
