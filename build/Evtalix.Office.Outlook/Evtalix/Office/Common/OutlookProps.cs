/*
 * Holds constant MAPI property-tag names in the schema form that Outlook's PropertyAccessor
 * accepts, so callers share one spelling.
 */
namespace Evtalix.Office.Common
{
    public static class OutlookProps
    {

        /// <summary>
        /// These are const values, so they are compiled into callers, which must be rebuilt after a
        /// change.
        /// </summary>
        public const string PR_INTERNET_MESSAGE_ID_W_TAG = "http://schemas.microsoft.com/mapi/proptag/0x1035001F";
        public const string PR_LONGTERM_ENTRYID_FROM_TABLE = "http://schemas.microsoft.com/mapi/proptag/0x66700102";
        public const string PR_ENTRYID = "http://schemas.microsoft.com/mapi/proptag/0x0FFF0102";

        public const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        public const string PR_SENDER_EMAIL_ADDRESS_W = "http://schemas.microsoft.com/mapi/proptag/0x0C1F001F";
    }
}
