using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zalnenor.Mpc.ValidationServices
{
    /// <summary>
    /// Checks a model's public properties against their ValidationAttributes.
    /// </summary>
    public static class ValidationManager
    {
        /// <summary>
        /// Validates the named properties, or all of them when no name is given. Each attribute
        /// that fails gives one result with the property's name and the formatted message.
        /// </summary>
        public static ValidationResult[] Validate(object model, string[] propertyNames)
        {
            var results = new List<ValidationResult>();

            foreach (PropertyInfo propertyInfo in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (propertyNames.Length > 0 && Array.IndexOf(propertyNames, propertyInfo.Name) < 0)
                    continue;

                foreach (ValidationAttribute attribute in propertyInfo.GetCustomAttributes(typeof(ValidationAttribute), true))
                {
                    var value = propertyInfo.GetValue(model, null);

                    if (!attribute.Validate(model, value, propertyNames))
                    {
                        results.Add(new ValidationResult()
                            {
                                Property = propertyInfo.Name,
                                Reason = attribute.FormatMessage(attribute.MessageFormat, model, value, propertyInfo.Name)
                            });
                    }
                }
            }

            return results.ToArray();
        }
    }
}
