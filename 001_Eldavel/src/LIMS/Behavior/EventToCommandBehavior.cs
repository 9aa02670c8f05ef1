/*
 * Attaches to a view, finds the event named by EventName through reflection and subscribes a
 * delegate built from OnEvent. OnEvent passes each firing to Command, with a parameter taken from
 * CommandParameter, from Converter or from the event arguments. Subscription happens on attach,
 * and again whenever EventName changes while the behavior is attached. Detaching removes it. One
 * handler is held at a time, so registering and deregistering must alternate.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace LIMS.Behavior
{
    /// <summary>
    /// Runs a command when the named event of the view fires, so XAML can route events such as
    /// TextChanged, Completed or Focused to the view model.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        /// <summary>
        /// Changing EventName runs OnEventNameChanged, which moves the subscription to the new
        /// event.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// The exact delegate that was subscribed is kept, because removing a handler needs that
        /// same instance.
        /// </summary>
        Delegate eventHandler;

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

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // An EventName set before attaching was skipped by OnEventNameChanged, so the
            // subscription is made here.
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The handler is removed through AssociatedObject before the base detach runs.
            DeregisterEvent(EventName);
            base.OnDetachingFrom(bindable);
        }

        void RegisterEvent(string name)
        {
            // A blank name or a behavior with no view subscribes nothing and raises no error.
            if (string.IsNullOrWhiteSpace(name) || AssociatedObject == null)
            {
                return;
            }

            // A name the view does not declare is a mistake in the XAML, so it fails loudly.
            EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
            {
                throw new ArgumentException($"EventToCommandBehavior: cannot find the event '{name}'");
            }

            // OnEvent takes (object, object), which fits any handler type whose arguments are
            // reference types: EventHandler, EventHandler<T>, PropertyChangedEventHandler.
            MethodInfo methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // The delegate is bound to this instance and converted to the event's own handler
            // type.
            eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, eventHandler);
        }

        void DeregisterEvent(string name)
        {
            // Nothing was registered, so there is nothing to remove.
            if (string.IsNullOrWhiteSpace(name) || eventHandler == null || AssociatedObject == null)
            {
                return;
            }

            EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            // If the view no longer has an event with this name, the handler is simply dropped.
            eventInfo?.RemoveEventHandler(AssociatedObject, eventHandler);
            eventHandler = null;
        }

        void OnEvent(object sender, object eventArgs)
        {
            // Without a command the event is ignored.
            if (Command == null)
            {
                return;
            }

            // A fixed parameter wins; otherwise the converter's result, even null, or else the
            // event arguments themselves.
            object resolvedParameter;
            if (CommandParameter != null)
            {
                resolvedParameter = CommandParameter;
            }
            else if (Converter != null)
            {
                // The converter is called with target type object and with a null parameter and
                // culture.
                resolvedParameter = Converter.Convert(eventArgs, typeof(object), null, null);
            }
            else
            {
                resolvedParameter = eventArgs;
            }

            // When CanExecute is false, the event is dropped silently.
            if (Command.CanExecute(resolvedParameter))
            {
                Command.Execute(resolvedParameter);
            }
        }

        static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            // Before the behavior is attached there is no subscription to move; OnAttachedTo
            // registers later.
            if (behavior.AssociatedObject == null)
            {
                return;
            }

            // The old event is removed before the new one is added. If the new name is blank,
            // nothing stays subscribed. If the view has no event with that name, RegisterEvent
            // throws after the old handler is already gone.
            behavior.DeregisterEvent((string)oldValue);
            behavior.RegisterEvent((string)newValue);
        }
    }
}
