using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Zalnenor.Mpc.ValidationServices
{
    public class ValidationService
    {
        /// <summary>
        /// Attached list that collects binding errors raised on the element it is set on.
        /// </summary>
        public static readonly DependencyProperty ErrorsProperty = DependencyProperty.RegisterAttached("Errors", typeof(IList<ValidationError>), typeof(ValidationService), new PropertyMetadata(null, ErrorsChanged));

        public static IList<ValidationError> GetErrors(DependencyObject obj)
        {
            return (IList<ValidationError>)obj.GetValue(ErrorsProperty);
        }

        public static void SetErrors(DependencyObject obj, IList<ValidationError> value)
        {
            obj.SetValue(ErrorsProperty, value);
        }

        /// <summary>
        /// The element must be a FrameworkElement or the cast throws. The handler is attached once,
        /// however often the list is set. The list is read when the event fires, so errors go to
        /// whichever list is set then, and to none while it is null.
        /// </summary>
        public static void ErrorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement fe = (FrameworkElement)obj;

            fe.BindingValidationError -= OnBindingValidationError;
            fe.BindingValidationError += OnBindingValidationError;
        }

        private static void OnBindingValidationError(object sender, ValidationErrorEventArgs e)
        {
            var errors = GetErrors((DependencyObject)sender);
            if (errors == null)
                return;

            if (e.Action == ValidationErrorEventAction.Added)
            {
                errors.Add(e.Error);
            }

            else
            {
                // Every action other than Added removes the error.
                errors.Remove(e.Error);
            }
        }
    }
}
