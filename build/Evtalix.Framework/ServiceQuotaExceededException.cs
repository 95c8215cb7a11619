/*
 * Exception for an exceeded service quota. It is marked IDoNotReportABug and keeps the base flags'
 * default values.
 */
using System;

namespace Evtalix.Framework
{
    public class ServiceQuotaExceededException : EvtalixException, IDoNotReportABug
    {
        public ServiceQuotaExceededException()
        {
        }

        public ServiceQuotaExceededException(string message) : base(message)
        {
        }

        public ServiceQuotaExceededException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
