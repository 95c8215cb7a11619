/*
 * Base exception for the framework, adding two virtual flags that default to false and that
 * subclasses may set or override.
 */
using System;

namespace Evtalix.Framework
{
    public class EvtalixException : Exception
    {
        public EvtalixException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public EvtalixException(string message) : base(message)
        {
        }

        public EvtalixException()
        {
        }

        public virtual bool IsUserException { get; set; }
        public virtual bool IsFinalDetails { get; set; }
    }
}
