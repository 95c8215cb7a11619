/*
 * Request event whose Type is fixed by the chosen constructor. The int and DisplayRequestType
 * constructors both force Activity. Context, CurrentFolder, Message and Title are set by the
 * sender after construction.
 */
using Evtalix.Framework.Events;
using Microsoft.Office.Interop.Outlook;
using System;

namespace Evtalix.Office.Outlook.Events
{
    public class CopyAndDisplayRequest : EventBase
    {
        public CopyAndDisplayRequest(RequestType type)
        {
            Type = type;
        }

        /// <summary>
        /// Stores the task type and implies an Activity request, leaving Display null.
        /// </summary>
        public CopyAndDisplayRequest(int taskType)
        {
            TaskType = taskType;
            Type = RequestType.Activity;
        }

        public enum RequestType
        {
            Activity,
            Project,
            Message,
            CrmCase,
            Url,
            Email
        }

        /// <summary>
        /// How an Outlook task is shown (the ribbon's offline task buttons).
        /// </summary>
        public enum DisplayRequestType
        {
            ReadOnly,
            Edit,
            OpenDefault
        }

        /// <summary>
        /// Shows the Outlook task in Context in the given mode.
        /// </summary>
        public CopyAndDisplayRequest(DisplayRequestType display)
        {
            Display = display;
            Type = RequestType.Activity;
        }

        /// <summary>
        /// Null unless the DisplayRequestType constructor was used, so a null value shows that
        /// another constructor built the request.
        /// </summary>
        public DisplayRequestType? Display { get; private set; }

        public object Context { get; set; }
        public MAPIFolder CurrentFolder { get; set; }
        public string Message { get; set; }
        public int TaskType { get; private set; }
        public string Title { get; set; }
        public RequestType Type { get; private set; }
    }
}
