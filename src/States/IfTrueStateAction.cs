/*
 * Finishes at once and, on success, moves to the next state only when a named boolean property of
 * its model is true. The model comes from ModelItemName and the property is read by reflection. A
 * missing model, a missing property or a non-boolean value throws instead of moving.
 */
using System;
using System.Windows;
using Zalnenor.Mpc.Collections;

namespace Zalnenor.Mpc.States
{
    public class IfTrueStateAction : StateAction
    {
        public IfTrueStateAction() 
        { }

        public string ModelPropertyName
        {
            get { return (string)GetValue(ModelPropertyNameProperty); }
            set { SetValue(ModelPropertyNameProperty, value); }
        }

        public static readonly DependencyProperty ModelPropertyNameProperty =
            DependencyProperty.Register("ModelPropertyName", typeof(string), typeof(StateAction), null);

        protected override void OnExecute(object context)
        {
            base.OnExecute(context);

            Finish();
        }

        protected override void MoveToNextState()
        {
            var model = GetModel(ModelItemName);

            if (model != null)
            {
                var propInfo = model.GetType().GetProperty(ModelPropertyName);

                if (propInfo == null)
                    throw new Exception(string.Format("Property with name '{0}' not found in model '{1}'", ModelPropertyName, ModelItemName));

                var modelValue = propInfo.GetValue(model, null);

                // The runtime type is checked exactly, so a null value, including a nullable bool
                // with no value, throws like any other non-boolean value.
                if( modelValue != null && modelValue.GetType() == typeof( bool ) )
                {
                    // False only skips the state switch, and the base OnFinish still applies
                    // NextVisualState afterwards.
                    if( (bool) modelValue == true )
                        base.MoveToNextState();
                }
                else
                {
                    throw new Exception(string.Format("Property with name '{0}' found in model '{1}' must be boolean value type", ModelPropertyName, ModelItemName));
                }
            }
            else
                throw new Exception(string.Format("Model with name '{0}' was not found for {1}", ModelItemName, GetType().Name));
        }
    }
}
