/*
 * Validation attribute that accepts a value only when it is a DateTime other than
 * DateTime.MinValue and DateTime.MaxValue.
 */
using System;

namespace Zalnenor.Mpc.ValidationServices.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredDateTimeAttribute : ValidationAttribute
    {
        public override bool Validate(object container, object data, string[] propertyNames)
        {
            // A boxed DateTime unboxes here; null or any other type gives null and fails.
            var date = data as DateTime?;
            return date != null && date != DateTime.MaxValue && date != DateTime.MinValue;
        }
    }
}
