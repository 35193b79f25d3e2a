/*
 * On attach, it uses reflection to look up the event named by EventName on the view's runtime
 * type. It then subscribes a delegate built over the private OnEvent, which forwards the event's
 * args to Command. It copies the view's BindingContext now and again on every change, so bindings
 * on Command resolve against the same view model as the view. Detaching unsubscribes both handlers
 * and drops the view reference.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Lordalor.Infrastructure.Xaml.Behaviour
{
    /// <summary>
    /// Runs Command with the event's args whenever the named event of the element fires. The
    /// behaviour binds against the element's BindingContext.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private View _element;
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

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            // EventName must already be set when the behaviour attaches; a name the view's type
            // lacks leaves _eventInfo null, and the next line then throws.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // Because OnEvent takes (object, object), the delegate binds to any handler type whose
            // sender and args are reference types, such as EventHandler<TextChangedEventArgs>.
            _handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _element.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // CommandParameter is not used here: both CanExecute and Execute receive the raw event
            // args.
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
