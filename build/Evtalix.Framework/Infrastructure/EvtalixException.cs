/*
 * Exception type whose constructors only forward message and inner exception to Exception, plus
 * two flags that default to false.
 */
using System;

namespace Evtalix.Framework.Infrastructure
{
    public class EvtalixException : Exception
    {
        public EvtalixException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public EvtalixException(string message)
            : base(message)
        {
        }

        public EvtalixException()
        {
            
        }

        /// <summary>
        /// No constructor sets these flags, so throwing code must assign them after construction.
        /// </summary>
        public bool IsUserException { get; set; }
        public bool IsFinalDetails { get; set; }
    }
}
