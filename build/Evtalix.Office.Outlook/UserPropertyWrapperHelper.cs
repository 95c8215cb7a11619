/*
 * Chooses the format argument for an Outlook user property from its type and two flags, returning
 * an enum value boxed as object.
 */
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook
{
    public static class UserPropertyWrapperHelper
    {
        public static object GetOlFormat(OlUserPropertyType type, bool doNotFormatIntegerType, bool shortDate)
        {
            object obj;
            if (type == OlUserPropertyType.olInteger && !doNotFormatIntegerType)
            {
                obj = OlFormatNumber.olFormatNumberAllDigits;
            }
            else if (type == OlUserPropertyType.olDateTime && shortDate)
            {
                obj = OlFormatDateTime.olFormatDateTimeShortDayDate;
            }
            else
            {
                // Type.Missing lets a COM call treat the format argument as omitted.
                obj = System.Type.Missing;
            }
            return obj;
        }
    }
}
