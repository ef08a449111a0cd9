using System;
using System.ComponentModel.DataAnnotations;

namespace Zalnenor.Mpc.ValidationServices.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredStringAttribute : ValidationAttribute
    {
        /// <summary>
        /// Any character that is not a digit counts as alpha. Of those, punctuation is counted
        /// first. Every other non-upper character, including spaces and symbols, counts as
        /// lowercase. For example, "Ab1!" gives number 1, alpha 3, upper 1, lower 1, punctuation 1.
        /// </summary>
        private class CharaterCount
        {
            public int NumberCharaters = 0;
            public int AlphaCharaters = 0;
            public int LowerCaseCharaters = 0;
            public int UppperCaseCharaters = 0;
            public int PunctuationCharaters = 0;

            public CharaterCount(string text)
            {

                foreach (char c in text)
                {
                    if (char.IsNumber(c))
                        NumberCharaters++;
                    else
                    {
                        AlphaCharaters++;


                        if (char.IsPunctuation(c))
                        {
                            PunctuationCharaters++;
                        }
                        else if (char.IsUpper(c))
                        {
                            UppperCaseCharaters++;
                        }
                        else
                        {
                            LowerCaseCharaters++;
                        }
                    }
                }
            }
        }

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
        /// Null or empty input always fails. Each rule applies only when its limit is above zero,
        /// and all rules must pass.
        /// </summary>
        public override bool Validate(object container, object data, string[] propertyNames)
        {
            bool v = true;
            string x = data as string;
            if (!string.IsNullOrEmpty(x))
            {
                // Trimming first keeps leading and trailing spaces out of the length and the
                // counts. Whitespace-only input trims to empty and still passes when no minimum is
                // set.
                x = x.Trim();
                var count = new CharaterCount(x);

                if (MinimumLength > 0)
                    v &= (x.Length >= MinimumLength);
                if (MaximumLength > 0)
                    v &= (x.Length <= MaximumLength);
                if (MinimumNumericCharacters > 0)
                    v &= (count.NumberCharaters >= MinimumNumericCharacters);
                if (MinimumAlphaCharacters > 0)
                    v &= (count.AlphaCharaters >= MinimumAlphaCharacters);
                if (MinimumUpperCaseCharacters > 0)
                    v &= (count.UppperCaseCharaters >= MinimumUpperCaseCharacters);
                if (MinimumLowerCaseCharacters > 0)
                    v &= (count.LowerCaseCharaters >= MinimumLowerCaseCharacters);
                if (MinimumPunctuationCharacters > 0)
                    v &= (count.PunctuationCharaters >= MinimumPunctuationCharacters);


            }
            else
            {
                v = false;
            }



            return v;
        }

        public override string FormatMessage(string messageFormat, object container, object data, string name)
        {
            // The message format can use {0} for name, {1} and {2} for min/max length, and {3} to
            // {7} for numeric, alpha, upper, lower and punctuation minimums.
            return string.Format(messageFormat, name, MinimumLength, MaximumLength, MinimumNumericCharacters, MinimumAlphaCharacters, MinimumUpperCaseCharacters, MinimumLowerCaseCharacters, MinimumPunctuationCharacters);

        }
    }
}
