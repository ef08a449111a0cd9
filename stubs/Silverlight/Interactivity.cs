// Stand-in for the Silverlight runtime, which does not run here: Blend's triggers and actions (System.Windows.Interactivity).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Any object is accepted, and a second Attach simply replaces the first. Blend's
        /// TriggerAction instead throws InvalidOperationException for an object of the wrong type,
        /// or while the action is attached to another object.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
        }

        public void Detach()
        {
            AssociatedObject = null;
        }

        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter) => Invoke(parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerBase : DependencyObject
    {
        protected TriggerBase()
        {
            Actions = new TriggerActionCollection(this);
        }

        public TriggerActionCollection Actions { get; }

        protected DependencyObject AssociatedObject => AttachedTo;

        internal DependencyObject AttachedTo { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            // Here a second Attach throws even when it names the same object; Blend's TriggerBase
            // ignores a repeated attach to the same object.
            if (AttachedTo != null)
            {
                throw new InvalidOperationException("The trigger is already attached.");
            }
            AttachedTo = dependencyObject;
            foreach (TriggerAction action in Actions)
            {
                action.Attach(dependencyObject);
            }
            OnAttached();
        }

        public void Detach()
        {
            if (AttachedTo == null)
            {
                return;
            }
            OnDetaching();
            foreach (TriggerAction action in Actions)
            {
                action.Detach();
            }
            AttachedTo = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions.ToList())
            {
                // Every action runs here, whereas Blend skips actions whose IsEnabled is false, a
                // property this stub lacks.
                action.CallInvoke(parameter);
            }
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Tells its owner of each item added and removed, so that the owner can attach and detach it.</summary>
    public class AttachableCollection<T> : Collection<T>
    {
        private readonly Action<T> added;
        private readonly Action<T> removed;

        internal AttachableCollection(Action<T> added, Action<T> removed)
        {
            this.added = added;
            this.removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            added(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            removed(item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection(TriggerBase owner)
            : base(action => action.Attach(owner.AttachedTo), action => action.Detach())
        {
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection(DependencyObject owner)
            : base(trigger => trigger.Attach(owner), trigger => trigger.Detach())
        {
        }
    }

    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, TriggerCollection> triggers =
            new ConditionalWeakTable<DependencyObject, TriggerCollection>();

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return triggers.GetValue(obj, o => new TriggerCollection(o));
        }
    }
}
