/*
 * A trigger that fires its actions when a named event is raised on the element it is attached to.
 * Attaching finds the event by reflection and hooks the private OnAction method to it. Detaching
 * builds an equal delegate from the same target and method, which lets RemoveEventHandler find and
 * unhook the first one. OnAction passes the element's DataContext as the action parameter, or the
 * element itself when it is not a FrameworkElement.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Reflection;

namespace Zalnenor.Mpc.States
{
    public class EventTrigger : TriggerBase<UIElement>
    {
        #region EventName

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            "EventName",
            typeof(string),
            typeof(EventTrigger),
            null);

        #endregion


        protected override void OnAttached()
        {
            base.OnAttached();

            Type type = this.AssociatedObject.GetType();
            // GetEvent returns null for a name the element's type does not have, and
            // CreateDelegate throws when the event's handler type does not fit OnAction's (object,
            // EventArgs) signature, so EventName must be a valid event before attaching.
            EventInfo eventInfo = type.GetEvent(this.EventName);
            MethodInfo mi = this.GetType().GetMethod("OnAction", BindingFlags.Instance | BindingFlags.NonPublic);
            eventInfo.AddEventHandler(this.AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, mi));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            Type type = this.AssociatedObject.GetType();
            EventInfo eventInfo = type.GetEvent(this.EventName);
            MethodInfo mi = this.GetType().GetMethod("OnAction", BindingFlags.Instance | BindingFlags.NonPublic);          
            eventInfo.RemoveEventHandler(this.AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, mi));
        }

        private void OnAction(object sender, EventArgs e)
        {
            var fe = this.AssociatedObject as FrameworkElement;

            if (fe != null)
                InvokeActions(fe.DataContext);
            else
                InvokeActions(this.AssociatedObject);
        }
    }
}
