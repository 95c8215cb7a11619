using System;
using Evtalix.Framework;

namespace Evtalix.Services.Exceptions
{
    /// <summary>
    /// The service answered a request with an error the client cannot name more closely.
    /// </summary>
    public class ServiceClientException : EvtalixException
    {
        public ServiceClientException(string message) : base(message)
        {
        }

        public ServiceClientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
