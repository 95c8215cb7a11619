using System;
using Evtalix.Framework;

namespace Evtalix.Services.Exceptions
{
    /// <summary>
    /// The server refused the credentials: a 401 answer, or a reply that lands on its login page.
    /// </summary>
    public class UnauthorizedException : EvtalixException, IDoNotReportABug
    {
        public UnauthorizedException() : base("The server did not accept the user name or password.")
        {
        }

        public UnauthorizedException(string message) : base(message)
        {
        }

        public UnauthorizedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
