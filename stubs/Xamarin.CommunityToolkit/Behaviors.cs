// Stand-in for Xamarin.CommunityToolkit's EventToCommandBehavior (not served here): hooks the event named by
// EventName on the view it is attached to (found by reflection, any delegate type) and runs Command with the
// event args, passed through EventArgsConverter when one is set. The behavior takes the view's BindingContext,
// so "{Binding SomeCommand}" on it binds to the view's model.
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Rehook());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        static readonly MethodInfo onEventMethod =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        VisualElement view;
        EventInfo hookedEvent;
        Delegate handler;
        bool bindingContextFromView;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            if (!IsSet(BindingContextProperty))
            {
                SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
                bindingContextFromView = true;
            }
            Hook();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unhook();
            if (bindingContextFromView)
            {
                RemoveBinding(BindingContextProperty);
                bindingContextFromView = false;
            }
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void Rehook()
        {
            Unhook();
            Hook();
        }

        void Hook()
        {
            if (view == null || string.IsNullOrWhiteSpace(EventName))
                return;

            var eventInfo = view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event named '{EventName}' on {view.GetType().Name}");

            // Builds a handler of the event's own delegate type that hands sender and args to OnEvent.
            var invoke = eventInfo.EventHandlerType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression sender = parameters.Length > 0 ? Expression.Convert(parameters[0], typeof(object)) : Expression.Constant(null);
            Expression args = parameters.Length > 1 ? Expression.Convert(parameters[1], typeof(object)) : Expression.Constant(null);
            var body = Expression.Call(Expression.Constant(this), onEventMethod, sender, args);
            handler = Expression.Lambda(eventInfo.EventHandlerType, body, parameters).Compile();

            eventInfo.AddEventHandler(view, handler);
            hookedEvent = eventInfo;
        }

        void Unhook()
        {
            if (hookedEvent != null && view != null)
                hookedEvent.RemoveEventHandler(view, handler);
            hookedEvent = null;
            handler = null;
        }

        /// <summary>
        /// The toolkit's behavior also has a CommandParameter, which takes precedence over the
        /// event args, and it falls back to the raw event args when the converter returns null.
        /// This stub has no CommandParameter and passes on whatever the converter returns, null
        /// included, as the command's parameter.
        /// </summary>
        void OnEvent(object sender, object eventArgs)
        {
            var command = Command;
            if (command == null)
                return;

            var converter = EventArgsConverter;
            var parameter = converter != null
                ? converter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture)
                : eventArgs;

            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
