/*
 * Exception for a missing entity, marked with IDoNotReportABug and overriding both base flags to
 * report true.
 */
using System;

namespace Evtalix.Framework
{
    public class EntityNotFoundException : EvtalixException, IDoNotReportABug
    {
        public EntityNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public EntityNotFoundException(string message) : base(message)
        {
        }

        public EntityNotFoundException()
        {
        }

        /// <summary>
        /// Only the getter is overridden, so a value assigned through the base setter is ignored
        /// here.
        /// </summary>
        public override bool IsFinalDetails
        {
            get { return true; }
        }

        public override bool IsUserException
        {
            get { return true; }
        }
    }
}
