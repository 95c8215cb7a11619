using System;
using Evtalix.Framework;

namespace Evtalix.Services.Exceptions
{
    /// <summary>
    /// The server failed: a 500 answer, or a reply that lands on its error page.
    /// </summary>
    public class InternalServerErrorException : EvtalixException
    {
        public InternalServerErrorException() : base("The server failed to answer the request.")
        {
        }

        public InternalServerErrorException(string message) : base(message)
        {
        }

        public InternalServerErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
