/*
 * Maps a bool onto the DevExpress DefaultBoolean tri-state: true and false map to True and False,
 * and null maps to Default.
 */
using DevExpress.Utils;
using System.Windows.Data;

namespace Evtalix.Framework.Ui.Behaviours.Converters
{
    [ValueConversion(typeof(bool), typeof(DefaultBoolean))]
    public class BooleanToDefaultBooleanConverter : BooleanToTypedObjectConverter<DefaultBoolean>
    {
        public BooleanToDefaultBooleanConverter()
        {
            TrueValue = DefaultBoolean.True;
            FalseValue = DefaultBoolean.False;
            NullValue = DefaultBoolean.Default;
        }
    }
}
