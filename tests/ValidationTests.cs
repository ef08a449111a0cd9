/*
 * Tests attribute-driven validation on Model<T>. Validate checks each attribute-marked property,
 * and setters that call RaisePropertyChanged revalidate just that property before handlers run,
 * keeping ValidationResults, IsValid and INotifyDataErrorInfo in step. The theories then test the
 * RequiredString, RequiredEmailAddress and RequiredDateTime rules on their own through Validate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xunit;
using Zalnenor.Mpc.ValidationServices.Attributes;

namespace Zalnenor.Mpc.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Each setter raises its change through RaisePropertyChanged, by expression or by name,
        /// which is what revalidates that property.
        /// </summary>
        public class Person : Model<Person>
        {
            private string _name;
            private string _email;
            private DateTime _born;

            /// <summary>
            /// In MessageFormat, {0} is the property name and {1} the minimum length, giving "Name
            /// needs 2 characters".
            /// </summary>
            [RequiredString(MinimumLength = 2, MessageFormat = "{0} needs {1} characters")]
            public string Name
            {
                get { return _name; }
                set { _name = value; RaisePropertyChanged(m => m.Name); }
            }

            [RequiredEmailAddress]
            public string Email
            {
                get { return _email; }
                set { _email = value; RaisePropertyChanged(m => m.Email); }
            }

            [RequiredDateTime(MessageFormat = "{0} is required")]
            public DateTime Born
            {
                get { return _born; }
                set { _born = value; RaisePropertyChanged("Born"); }
            }
        }

        public class Note : Model<Note>
        {
            /// <summary>
            /// An auto-property raises no change, so only a later Validate clears its error.
            /// </summary>
            [RequiredString]
            public string Text { get; set; }
        }

        private static string[] Errors(Person person, string name)
        {
            return ((INotifyDataErrorInfo)person).GetErrors(name).Cast<string>().ToArray();
        }

        [Fact]
        public void PersonWithMistakesIsInvalidUntilCorrected()
        {
            // Born is a real date, so only Name (empty) and Email (no domain) fail.
            var person = new Person { Born = new DateTime(1990, 5, 1), Name = "", Email = "ann@" };
            person.Validate();

            Assert.False(person.IsValid);
            Assert.True(((INotifyDataErrorInfo)person).HasErrors);
            Assert.Equal(new[] { "Name needs 2 characters" }, Errors(person, "Name"));
            // An attribute without a MessageFormat still gives a reason that names the property.
            Assert.Equal(new[] { "Email is not valid." }, Errors(person, "Email"));
            Assert.Empty(Errors(person, "Born"));

            // Each handler sees the property's results as already replaced.
            var log = new List<string>();
            person.PropertyChanged += (s, e) => log.Add(e.PropertyName + " " + Errors(person, e.PropertyName).Length);
            person.ErrorsChanged += (s, e) => log.Add("errors " + e.PropertyName);
            person.Name = "Ann";
            person.Email = "ann@example.com";

            Assert.Equal(new[] { "Name 0", "errors Name", "IsValid 0", "errors IsValid", "Email 0", "errors Email" }, log);
            Assert.True(person.IsValid);
            Assert.False(((INotifyDataErrorInfo)person).HasErrors);
            // A valid model keeps no entries, not even empty lists.
            Assert.Empty(person.ValidationResults);
        }

        [Fact]
        public void RaisingOnePropertyReplacesOnlyItsResults()
        {
            // Name is set before any Validate, so nothing is checked yet; Validate then checks all
            // three properties, and Born fails as DateTime.MinValue.
            var person = new Person { Name = "" };
            person.Validate();
            var others = person.ValidationResults["Email"];
            Assert.Equal(new[] { "Born is required" }, Errors(person, "Born"));

            person.Name = "A";
            Assert.Equal(new[] { "Name needs 2 characters" }, Errors(person, "Name"));
            person.Name = "Al";

            // A property that turns valid loses its key rather than keeping an empty list.
            Assert.False(person.ValidationResults.ContainsKey("Name"));
            // The Email list is the same instance, so revalidating Name left it untouched.
            Assert.Same(others, person.ValidationResults["Email"]);
            Assert.Equal(new[] { "Born", "Email" }, person.ValidationResults.Keys.OrderBy(k => k));
            // Still invalid because Email and Born were never fixed.
            Assert.False(person.IsValid);
        }

        [Fact]
        public void ValidateAnnouncesTheErrorsItClears()
        {
            var note = new Note();
            note.Validate();
            var changed = new List<string>();
            note.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            note.Text = "Hi";
            // Validate raises ErrorsChanged for a property whose error it clears, even though Text
            // raised no change itself.
            note.Validate();

            Assert.True(note.IsValid);
            Assert.Contains("Text", changed);
        }

        // "Ab1!" counts number 1, alpha 3 (the '!' too), upper 1, lower 1, punctuation 1.
        [Theory]
        [InlineData("Ab1!", 0, 0, 1, 3, 1, 1, 1, true)]
        [InlineData("Ab1!", 0, 0, 2, 0, 0, 0, 0, false)]
        [InlineData("Ab1!", 0, 0, 0, 4, 0, 0, 0, false)]
        [InlineData("Ab1!", 0, 0, 0, 0, 2, 0, 0, false)]
        [InlineData("Ab1!", 0, 0, 0, 0, 0, 2, 0, false)]
        [InlineData("Ab1!", 0, 0, 0, 0, 0, 0, 2, false)]
        [InlineData("a b", 0, 0, 0, 0, 0, 3, 0, true)]
        [InlineData("  Abc  ", 3, 3, 0, 0, 0, 0, 0, true)]
        [InlineData("  Ab  ", 3, 0, 0, 0, 0, 0, 0, false)]
        [InlineData("Abcd", 0, 3, 0, 0, 0, 0, 0, false)]
        [InlineData(" b ", 0, 0, 0, 0, 0, 2, 0, false)]
        [InlineData("", 0, 0, 0, 0, 0, 0, 0, false)]
        [InlineData(null, 0, 0, 0, 0, 0, 0, 0, false)]
        public void RequiredStringCountsTheTrimmedText(string text, int min, int max, int numbers, int alpha, int upper, int lower, int punctuation, bool valid)
        {
            // Zero for any setting means no requirement, so MaximumLength 0 lets four characters
            // through. Lengths are counted after trimming, so "  Abc  " fits 3 to 3 while "  Ab  "
            // is one short. Empty or null text fails even with no limits.
            var rule = new RequiredStringAttribute
            {
                MinimumLength = min,
                MaximumLength = max,
                MinimumNumericCharacters = numbers,
                MinimumAlphaCharacters = alpha,
                MinimumUpperCaseCharacters = upper,
                MinimumLowerCaseCharacters = lower,
                MinimumPunctuationCharacters = punctuation
            };

            Assert.Equal(valid, rule.Validate(null, text, new string[0]));
        }

        [Theory]
        [InlineData("ann@example.com", true)]
        [InlineData("ann.lee@mail.example.org", true)]
        [InlineData("\"ann lee\"@example.com", true)]
        [InlineData("ann@[127.0.0.1]", true)]
        [InlineData("ann@", false)]
        [InlineData("ann@example", false)]
        [InlineData("ann@example.c", false)]
        [InlineData("ann lee@example.com", false)]
        [InlineData("ann..lee@example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void RequiredEmailAddressFollowsThePattern(string email, bool valid)
        {
            // Quoted local parts and bracketed IP domains pass; a missing or dotless domain, a
            // one-letter top level, an unquoted space or a double dot fail.
            Assert.Equal(valid, new RequiredEmailAddressAttribute().Validate(null, email, new string[0]));
        }

        /// <summary>
        /// An ordinary DateTime passes; the MinValue and MaxValue extremes fail, as do a date
        /// written as a string and null.
        /// </summary>
        public static TheoryData<object, bool> Dates = new TheoryData<object, bool>
        {
            { new DateTime(1990, 5, 1), true },
            { DateTime.MinValue, false },
            { DateTime.MaxValue, false },
            { "1990-05-01", false },
            { null, false }
        };

        [Theory]
        [MemberData(nameof(Dates))]
        public void RequiredDateTimeRefusesMinMaxAndNonDates(object date, bool valid)
        {
            Assert.Equal(valid, new RequiredDateTimeAttribute().Validate(null, date, new string[0]));
        }
    }
}
