using System;
using Evtalix.Framework.Events;
using Evtalix.Office.Outlook.Adapters;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Events
{
  public class DisplayRequest : EventBase
  {
    /// <summary>
    /// Edit variants open an existing activity or project identified by Id, as opposed to creating
    /// one.
    /// </summary>
    public enum RequestType
    {
      Activity,
      ActivityEdit,
      Project,
      ProjectEdit
    }

    /// <summary>
    /// The folder the request came from: a project's folder, renamed after its project is edited.
    /// </summary>
    public FolderWrapper CurrentFolder { get; set; }

    public int Id { get; set; }
    public int? ParentId { get; set; }

    public int TaskType { get; set; }
    public RequestType Type { get; set; }

    public DisplayRequest(RequestType requestType)
    {
      Type = requestType;
    }
    /// <summary>
    /// A request built from a task type always means a new activity of that type.
    /// </summary>
    public DisplayRequest(int taskType)
    {
      TaskType = taskType;
      Type = RequestType.Activity;
    }
  }
}
