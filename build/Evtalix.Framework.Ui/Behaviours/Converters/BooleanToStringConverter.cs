/*
 * Maps true to "Yes", false to "No" and null to an empty string; Invert swaps Yes and No.
 */
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class BooleanToStringConverter : BooleanToTypedObjectConverter<string>
    {
        public BooleanToStringConverter()
        {
            TrueValue = "Yes";
            FalseValue = "No";
            NullValue = "";
        }
    }
}
