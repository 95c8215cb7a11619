/*
 * Exception whose ToString yields only its message, with no type name or stack trace. It derives
 * straight from Exception.
 */
using System;

namespace Evtalix.Framework
{
    public class ReadOnlyLicenseException : Exception, IDoNotReportABug
    {
        public ReadOnlyLicenseException(string message) : base(message)
        {
        }


        public override string ToString()
        {
            return Message;
        }
    }
}
