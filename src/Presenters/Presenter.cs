using System.Windows;
using System.Windows.Controls;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.States;

namespace Zalnenor.Mpc.Presenters
{
    /// <summary>
    /// The view of a controller: shows the content of the controller's current state.
    /// </summary>
    public class Presenter : ContentControl
    {
        #region Controller

        /// <summary>
        /// Identifies the Controller dependency property. Setting it starts the controller on this
        /// presenter; the controller it replaces is stopped.
        /// </summary>
        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            "Controller",
            typeof(Controller),
            typeof(Presenter),
            new PropertyMetadata(new PropertyChangedCallback(OnControllerChanged)));

        public Controller Controller
        {
            get { return (Controller)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        private static void OnControllerChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var oldController = dependencyPropertyChangedEventArgs.OldValue as Controller;

            if (oldController != null)
                oldController.Stop();

            var controller = dependencyPropertyChangedEventArgs.NewValue as Controller;

            if (controller != null)
                controller.Start((Presenter)dependencyObject);
        }

        #endregion

        /// <summary>
        /// Shows the content made from the template of the state being entered.
        /// </summary>
        public void SetContentDefinition(DataTemplate dataTemplate, IState oldState, IState newState)
        {
            Content = dataTemplate.LoadContent();
        }

        /// <summary>
        /// The element of that name in the content of the current state, or null.
        /// </summary>
        public object GetCurrentStateTemplateChild(string name)
        {
            var content = Content as FrameworkElement;

            if (content != null)
                return content.FindName(name);

            return null;
        }

        /// <summary>
        /// Moves the presenter that contains this one to the given visual state.
        /// </summary>
        public void SetParentVisualState(string visualState)
        {
            var parentPresenter = GetParentPresenter(this);

            if (parentPresenter != null)
                VisualStateManager.GoToState(parentPresenter, visualState, true);
        }

        /// <summary>
        /// The nearest presenter among the element's parents, or null.
        /// </summary>
        public static Presenter GetParentPresenter(DependencyObject element)
        {
            var frameworkElement = element as FrameworkElement;

            while (frameworkElement != null)
            {
                var presenter = frameworkElement.Parent as Presenter;

                if (presenter != null)
                    return presenter;

                frameworkElement = frameworkElement.Parent as FrameworkElement;
            }

            return null;
        }
    }
}
