/*
 * Adds expression-based change notification to the base model: a lambda such as m => m.Items is
 * reduced to its member name and passed to the string overload.
 */
using System;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.Models;

namespace Zalnenor.Mpc
{
    public class Model<ModelType> : Model
        where ModelType : class
    {
        #region Protected members

        protected virtual void RaisePropertyChanged<ResultType>(System.Linq.Expressions.Expression<Func<ModelType, ResultType>> property)
        {
            // The cast throws InvalidCastException unless the lambda body is a plain member
            // access, so something like m => m.Get() fails here.
            var propertyName = ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name;
            RaisePropertyChanged(propertyName);
        }

        protected virtual void RaisePropertyChanged<Type, ResultType>(System.Linq.Expressions.Expression<Func<Type, ResultType>> property)
        {
            var propertyName = ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name;
            RaisePropertyChanged(propertyName);
        }

        #endregion
    }
}
