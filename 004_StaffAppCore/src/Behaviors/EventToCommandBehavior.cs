/*
 * Ties a view event, chosen by name when the behavior is attached, to an ICommand. Reflection
 * finds the event, wraps the private OnEvent in a delegate of that event's handler type and
 * subscribes it. Detaching unsubscribes the same delegate. The command gets the event's arguments
 * and runs only when CanExecute agrees.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using StaffApp.Core.Behaviors.Base;
using Xamarin.Forms;

namespace StaffApp.Core.Behaviors
{
    /// <summary>
    /// Runs Command whenever the element raises the event named EventName, with the event's
    /// arguments as the command parameter.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        /// <summary>
        /// These are kept from attach so that detach removes exactly the delegate that was added. A
        /// second attach overwrites them, so one instance tracks one view.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _handler;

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

        protected override void OnAttachedTo(View visualElement)
        {
            base.OnAttachedTo(visualElement);
            // EventName must already be set when the behavior is attached. A name the view's type
            // does not declare throws here.
            _eventInfo = visualElement.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{visualElement.GetType().Name} has no event {EventName}");
            // OnEvent takes (object, object), so it can bind to any handler type whose arguments
            // are reference types, e.g. EventHandler<TextChangedEventArgs>.
            _handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(visualElement, _handler);
        }

        protected override void OnDetachingFrom(View view)
        {
            _eventInfo?.RemoveEventHandler(view, _handler);
            base.OnDetachingFrom(view);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // A null Command, or CanExecute returning false, drops the event without any notice.
            if (Command?.CanExecute(eventArgs) == true)
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
