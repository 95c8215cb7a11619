/*
 * Holds one notification message with its time and NLog severity, as created by
 * Notificator.AddException; the debugger shows it as date, level and message.
 */
using System.Diagnostics;
using NLog;
using System;

namespace Evtalix.Framework.Ui.Helpers
{
    [DebuggerDisplay("{NotifyDate} {Level} {Message}")]
    public class NotificationData
    {
        private string _message;
        /// <summary>
        /// Message has no default: reading it before assignment throws InvalidOperationException
        /// and assigning null throws ArgumentNullException, so an object initializer must set it.
        /// </summary>
        public string Message
        {
            get
            {
                if (this._message == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.String Evtalix.Framework.Ui.Helpers.NotificationData::Message()' is null.");
                }
                return this._message;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'System.String Evtalix.Framework.Ui.Helpers.NotificationData::Message()' to null.");
                }
                this._message = value;
            }
        }
        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue instead of
        /// failing.
        /// </summary>
        public DateTime NotifyDate
        {
            get;
            set;
        }

        private LogLevel _Level;
        /// <summary>
        /// NLog's LogLevel is a reference type, so it has the same guards as Message and must be
        /// given a non-null level before it is read.
        /// </summary>
        public LogLevel Level
        {
            get
            {
                if (this._Level == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'NLog.LogLevel Evtalix.Framework.Ui.Helpers.NotificationData::Level()' is null.");
                }
                return this._Level;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'NLog.LogLevel Evtalix.Framework.Ui.Helpers.NotificationData::Level()' to null.");
                }
                this._Level = value;
            }
        }
    }
}
