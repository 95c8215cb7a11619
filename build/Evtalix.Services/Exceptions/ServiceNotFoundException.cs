using System;
using Evtalix.Framework;

namespace Evtalix.Services.Exceptions
{
    /// <summary>
    /// No service at the configured address: the host is not resolved or the reply lands on a NotFound page.
    /// </summary>
    public class ServiceNotFoundException : EvtalixException, IDoNotReportABug
    {
        public ServiceNotFoundException() : base("The server was not found at this address.")
        {
        }

        public ServiceNotFoundException(string message) : base(message)
        {
        }

        public ServiceNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
