using System;

namespace Zalnenor.Mpc.ValidationServices
{
    /// <summary>
    /// Base of the attributes that mark a model's properties with a rule and the message given
    /// when the rule fails.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ValidationAttribute : Attribute
    {
        /// <summary>
        /// The format of the message given when the value fails, set where the attribute is used;
        /// without one the message names the property.
        /// </summary>
        public string MessageFormat { get; set; } = "{0} is not valid.";

        public abstract bool Validate(object container, object data, string[] propertyNames);

        /// <summary>
        /// {0} in the format becomes the property name.
        /// </summary>
        public virtual string FormatMessage(string messageFormat, object container, object data, string name)
        {
            return String.Format(messageFormat, name);
        }
    }
}
