/*
 * Checks that a bound value's text parses as a whole number inside an inclusive range, and fails
 * with the configured ErrorMessage otherwise.
 */
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace SELVEVIK.Controls.Converters
{
    public class IntegerRangeValidationRule : ValidationRule
    {
        #region private fields

        /// <summary>
        /// The bounds default to the full int range, so when no bounds are set only a failed parse
        /// can reject a value.
        /// </summary>
        int minimumValue = int.MinValue;

        int maximumValue = int.MaxValue;

        #endregion

        #region public properties

        public int MinimumValue
        {
            get { return minimumValue; }
            set { minimumValue = value; }
        }

        public int MaximumValue
        {
            get { return maximumValue; }
            set { maximumValue = value; }
        }

        public string ErrorMessage { get; set; }

        #endregion

        #region public methods

        public override ValidationResult Validate(
          object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, null);

            int integerTestVar;
            // The value is turned into text first, so the string "42" and a boxed 42 are treated
            // alike. Text such as "4.2" or "abc" fails the parse and gets the same ErrorMessage as
            // an out-of-range number.
            var parsedSuccessfully = int.TryParse(value.ToString(), out integerTestVar);
            if (parsedSuccessfully)
            {
                // Both bounds are inclusive: with a range of 1 to 10, the value 10 passes and 11
                // fails.
                if (integerTestVar < MinimumValue || integerTestVar > MaximumValue)
                    result = new ValidationResult(false, ErrorMessage);

            }
            else
                result = new ValidationResult(false, ErrorMessage);

            return result;
        }

        #endregion
        
    }
}
