using System;
using Evtalix.Framework;

namespace Evtalix.Services.Exceptions
{
    /// <summary>
    /// The server refused the request for the signed-in user: a 403 answer.
    /// </summary>
    public class ForbiddenException : EvtalixException, IDoNotReportABug
    {
        public ForbiddenException() : base("The user is not allowed to do this on the server.")
        {
        }

        public ForbiddenException(string message) : base(message)
        {
        }

        public ForbiddenException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
