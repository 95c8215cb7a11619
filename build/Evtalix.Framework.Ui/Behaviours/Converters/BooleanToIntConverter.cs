/*
 * Maps true to 1 and false to 0, with null also giving 0; Invert swaps the first two.
 */
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    [ValueConversion(typeof(bool), typeof(int))]
    public class BooleanToIntConverter : BooleanToTypedObjectConverter<int>
    {
        public BooleanToIntConverter()
        {
            TrueValue = 1;
            FalseValue = 0;
            NullValue = 0;
        }
    }
}
