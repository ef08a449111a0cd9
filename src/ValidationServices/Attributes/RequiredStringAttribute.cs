/*
 * Validates a string property against length limits and per-category character-count limits.
 * Validate trims the value, tallies its characters through CharacterCount, and requires every
 * enabled limit to hold; FormatMessage passes those limits to the caller's message format.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zalnenor.Mpc.ValidationServices.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredStringAttribute : ValidationAttribute
    {
        private class CharacterCount
        {
            public int NumberCharacters = 0;
            public int AlphaCharacters = 0;
            public int LowerCaseCharacters = 0;
            public int UpperCaseCharacters = 0;
            public int PunctuationCharacters = 0;

            /// <summary>
            /// Each character is counted once, as a number or else as alpha; alpha characters are
            /// further split into punctuation, upper case or lower case, where lower case takes
            /// everything else, including spaces and symbols.
            /// </summary>
            public CharacterCount(string text)
            {

                foreach (char c in text)
                {
                    if (char.IsNumber(c))
                        NumberCharacters++;
                    else
                    {
                        AlphaCharacters++;


                        if (char.IsPunctuation(c))
                        {
                            PunctuationCharacters++;
                        }
                        else if (char.IsUpper(c))
                        {
                            UpperCaseCharacters++;
                        }
                        else
                        {
                            LowerCaseCharacters++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zero, the default, leaves this limit unchecked; the same holds for every limit below.
        /// </summary>
        public int MinimumLength
        {
            get;
            set;
        }

        public int MaximumLength
        {
            get;
            set;
        }

        public int MinimumNumericCharacters
        {
            get;
            set;
        }

        public int MinimumAlphaCharacters
        {
            get;
            set;
        }

        public int MinimumUpperCaseCharacters
        {
            get;
            set;
        }

        public int MinimumLowerCaseCharacters
        {
            get;
            set;
        }

        public int MinimumPunctuationCharacters
        {
            get;
            set;
        }

        /// <summary>
        /// Null, empty or non-string data is invalid. A limit of zero or less is skipped, so with
        /// no limits set a whitespace-only string passes, since it trims to an empty string.
        /// </summary>
        public override bool Validate(object container, object data, string[] propertyNames)
        {
            bool isValid = true;
            string text = data as string;
            if (!string.IsNullOrEmpty(text))
            {
                // Lengths and counts use the trimmed text, so "  ab  " has length 2.
                text = text.Trim();
                var count = new CharacterCount(text);

                // The &= keeps every check running, while any failure leaves the result false.
                if (MinimumLength > 0)
                    isValid &= (text.Length >= MinimumLength);
                if (MaximumLength > 0)
                    isValid &= (text.Length <= MaximumLength);
                if (MinimumNumericCharacters > 0)
                    isValid &= (count.NumberCharacters >= MinimumNumericCharacters);
                if (MinimumAlphaCharacters > 0)
                    isValid &= (count.AlphaCharacters >= MinimumAlphaCharacters);
                if (MinimumUpperCaseCharacters > 0)
                    isValid &= (count.UpperCaseCharacters >= MinimumUpperCaseCharacters);
                if (MinimumLowerCaseCharacters > 0)
                    isValid &= (count.LowerCaseCharacters >= MinimumLowerCaseCharacters);
                if (MinimumPunctuationCharacters > 0)
                    isValid &= (count.PunctuationCharacters >= MinimumPunctuationCharacters);


            }
            else
            {
                isValid = false;
            }



            return isValid;
        }

        public override string FormatMessage(string messageFormat, object container, object data, string name)
        {
            // Placeholders map as {0} name, {1} MinimumLength, {2} MaximumLength, {3} numeric, {4}
            // alpha, {5} upper case, {6} lower case, {7} punctuation.
            return string.Format(messageFormat, name, MinimumLength, MaximumLength, MinimumNumericCharacters, MinimumAlphaCharacters, MinimumUpperCaseCharacters, MinimumLowerCaseCharacters, MinimumPunctuationCharacters);

        }
    }
}
