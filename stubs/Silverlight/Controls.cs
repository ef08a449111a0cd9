// Stand-in for the Silverlight runtime, which does not run here: controls, panels, buttons, focus and validation errors.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Only IsEnabled is checked here. The Silverlight Control.Focus also returns false when
        /// the control is not visible, not a tab stop or not in the visual tree.
        /// </summary>
        public bool Focus()
        {
            if (IsEnabled)
            {
                FocusManager.FocusedElement = this;
            }
            return IsEnabled;
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                if (content != value)
                {
                    CheckCanAttach(value);
                    DetachChild(content);
                    content = value;
                    AttachChild(value);
                }
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren => new[] { content }.OfType<FrameworkElement>();
    }

    public abstract class Panel : FrameworkElement
    {
        protected Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        internal override IEnumerable<FrameworkElement> LogicalChildren => Children.OfType<FrameworkElement>();
    }

    public class StackPanel : Panel
    {
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            FrameworkElement.CheckCanAttach(item ?? throw new ArgumentNullException(nameof(item)));
            base.InsertItem(index, item);
            owner.AttachChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement item = this[index];
            base.RemoveItem(index);
            owner.DetachChild(item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }

    /// <summary>
    /// This class is empty here, so a click never navigates. The Silverlight HyperlinkButton also
    /// has NavigateUri and TargetName.
    /// </summary>
    public class HyperlinkButton : Primitives.ButtonBase
    {
    }

    public enum ValidationErrorEventAction
    {
        Added,
        Removed
    }

    public class ValidationError
    {
        /// <summary>Host-side: the runtime makes these when a bound value fails validation.</summary>
        public ValidationError(object errorContent, Exception exception)
        {
            ErrorContent = errorContent;
            Exception = exception;
        }

        public object ErrorContent { get; }

        public Exception Exception { get; }
    }

    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        /// <summary>Host-side: pass these to FrameworkElement.RaiseBindingValidationError.</summary>
        public ValidationErrorEventArgs(ValidationErrorEventAction action, ValidationError error)
        {
            Action = action;
            Error = error;
        }

        public ValidationErrorEventAction Action { get; }

        public ValidationError Error { get; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// This stub raises only Click. The Silverlight ButtonBase also runs its Command with
        /// CommandParameter, which the stub lacks.
        /// </summary>
        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>Host-side: a click by the user; a disabled button receives none.</summary>
        public void RaiseClick()
        {
            if (IsEnabled)
            {
                OnClick();
            }
        }
    }
}

namespace System.Windows.Input
{
    public static class FocusManager
    {
        internal static object FocusedElement { get; set; }

        public static object GetFocusedElement()
        {
            return FocusedElement;
        }
    }
}
