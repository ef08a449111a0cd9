// Stand-in for the Silverlight runtime, which does not run here: elements, routed events, templates and visual states.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class UIElement : DependencyObject
    {
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        private bool isLoaded;

        public string Name { get; set; }

        public DependencyObject Parent { get; private set; }

        public object DataContext
        {
            get { return hasDataContext ? dataContext : (Parent as FrameworkElement)?.DataContext; }
            set
            {
                dataContext = value;
                hasDataContext = true;
            }
        }

        public event RoutedEventHandler Loaded;

        public event EventHandler<ValidationErrorEventArgs> BindingValidationError;

        internal virtual IEnumerable<FrameworkElement> LogicalChildren => Enumerable.Empty<FrameworkElement>();

        public void SetBinding(DependencyProperty dp, Binding binding)
        {
            binding.Connect(this, dp);
        }

        public object FindName(string name)
        {
            if (name == null)
            {
                return null;
            }
            return Name == name ? this : LogicalChildren.Select(child => child.FindName(name)).FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// Host-side: raises Loaded on this element and then on its descendants, as the runtime does
        /// when the tree is shown. An element attached later to a loaded element gets Loaded at once.
        /// </summary>
        public void RaiseLoaded()
        {
            List<FrameworkElement> children = LogicalChildren.ToList();
            isLoaded = true;
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in children.Where(c => c.Parent == this))
            {
                child.RaiseLoaded();
            }
        }

        /// <summary>Host-side: raises BindingValidationError on this element (the runtime would bubble it).</summary>
        public void RaiseBindingValidationError(ValidationErrorEventArgs e)
        {
            BindingValidationError?.Invoke(this, e);
        }

        internal static void CheckCanAttach(object child)
        {
            if ((child as FrameworkElement)?.Parent != null)
            {
                throw new InvalidOperationException("Element is already the child of another element.");
            }
        }

        internal void AttachChild(object child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = this;
                if (isLoaded)
                {
                    element.RaiseLoaded();
                }
            }
        }

        internal void DetachChild(object child)
        {
            if (child is FrameworkElement element && element.Parent == this)
            {
                element.Parent = null;
            }
        }
    }

    public class DataTemplate
    {
        /// <summary>Host-side: builds the tree that the template's XAML would describe.</summary>
        public Func<DependencyObject> Content { get; set; }

        public DependencyObject LoadContent()
        {
            return Content?.Invoke();
        }
    }

    public class Style
    {
    }

    public static class VisualStateManager
    {
        private static readonly ConditionalWeakTable<Control, string> states = new ConditionalWeakTable<Control, string>();

        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            states.AddOrUpdate(control, stateName);
            return true;
        }

        /// <summary>Host-side: the state the control last went to, else null.</summary>
        public static string GetCurrentState(Control control)
        {
            return states.TryGetValue(control, out string state) ? state : null;
        }
    }
}
