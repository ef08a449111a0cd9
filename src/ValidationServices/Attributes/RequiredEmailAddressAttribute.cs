/*
 * Validation attribute that accepts a non-empty string matching a strict e-mail pattern and builds
 * its message from the property name.
 */
using System;
using System.Text.RegularExpressions;

namespace Zalnenor.Mpc.ValidationServices.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredEmailAddressAttribute : ValidationAttribute
    {
        /// <summary>
        /// The local part is either dot-separated runs free of brackets, quotes, whitespace and
        /// some punctuation, or a quoted string. The domain is either a bracketed address of four
        /// dotted numbers or dotted labels ending in at least two letters.
        /// </summary>
        private static readonly string patternStrict = "^(([^<>()[\\]\\\\.,;:\\s@\\\"]+(\\.[^<>()[\\]\\\\.,;:\\s@\\\"]+)*)|(\\\".+\\\"))@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\])|(([a-zA-Z\\-0-9]+\\.)+[a-zA-Z]{2,}))$";

		public override bool Validate(object container, object data, string[] propertyNames)
		{
			var email = data as string;
			// Null, empty or non-string values fail before the pattern runs; IgnoreCase lets the
			// letter classes match either case.
			return !String.IsNullOrEmpty(email) && new Regex(patternStrict, RegexOptions.IgnoreCase).IsMatch(email);
		}

        public override string FormatMessage(string messageFormat, object container, object data, string name)
        {
            // Only the property name fills the format, as {0}.
            return String.Format(messageFormat, name);
        }
    }
}
