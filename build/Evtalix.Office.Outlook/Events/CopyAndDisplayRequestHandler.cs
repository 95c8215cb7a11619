/*
 * Turns a copy-and-display request into a window or a copied value. Handle picks a path by request
 * type: show a stored task, copy an Outlook task, mail, appointment or note into a new task item
 * and display it, fill a project template for the project window, open the CRM case window, or put
 * a task's browser address on the clipboard. Task copies go through CopyNewTask, which creates the
 * item with CreateNewObservedTask before filling it. Project copies are collected in a template
 * handed to its view model only at the end. Attachment copying reads the global convert-to
 * settings on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evtalix.EasyProjects.Ui.ViewModels.ProjectView;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Office.Common.Services;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Resrces;
using Evtalix.Services;
using Evtalix.Services.Ui.ViewModels.Crm;
using Caliburn.Micro;
using Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Events
{
  /// <summary>
  /// Handles CopyAndDisplayRequest events; the constructor arguments are the Outlook connection,
  /// window manager, settings provider and Outlook service.
  /// </summary>
  public class CopyAndDisplayRequestHandler : StartableUiEventBase<CopyAndDisplayRequest>
  {
    /// <summary>
    /// Static, so the static copy helpers below can log through it as well as the instance methods.
    /// </summary>
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly OutlookConnection _outlookConnection;
    private readonly IWindowManager _windowManager;
    private readonly ISettingsProvider _settingsProvider;
    private readonly OutlookService _outlookService;

    /// <summary>The service's web addresses (set by the container).</summary>
    public IUrlService UrlService { get; set; }

    public CopyAndDisplayRequestHandler(OutlookConnection outlookConnection, IWindowManager windowManager, 
      ISettingsProvider settingsProvider, OutlookService outlookService)
    {
      _outlookConnection = outlookConnection;
      _windowManager = windowManager;
      _settingsProvider = settingsProvider;
      _outlookService = outlookService;
    }

    public override void Handle(CopyAndDisplayRequest message)
    {
      // Any request type outside the four handled here throws, so adding a value to the request
      // enum needs a matching case.
      switch (message.Type)
      {
        case CopyAndDisplayRequest.RequestType.Activity:
          ActivityHandle(message);
          break;
        case CopyAndDisplayRequest.RequestType.Project:
          ProjectHandle(message);
          break;
        case CopyAndDisplayRequest.RequestType.CrmCase:
          // The CRM case window is shown without reading anything from the request's context.
          var createCaseViewModel = IoC.Get<ConvertToCrmCaseViewModel>();
          _windowManager.ShowWindow(createCaseViewModel);
          break;
        case CopyAndDisplayRequest.RequestType.Url:
          // The address is built from the context's task; a failure while setting the clipboard
          // goes to the logger helper as non-critical.
          var url = UrlHandle(message);
          _logger.DoAndHandleAsNonCriticalException(() => System.Windows.Clipboard.SetText(url));
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public void ActivityHandle(CopyAndDisplayRequest message)
    {
      // A stored task (the ribbon's Display, Edit and Open) is shown itself, not copied.
      if (message.Display != null)
      {
        ((TaskItem)message.Context).Display();
        // Returning here means a stored task is never copied; only requests without Display reach
        // CopyNewTaskAndDisplay.
        return;
      }
      // Context may be a task, mail, appointment or note; any other type gets no task and nothing
      // is displayed.
      CopyNewTaskAndDisplay(message.Context, message.TaskType);
    }

    /// <summary>
    /// The browser address of the request's task, as the ribbon's Open in Browser builds it.
    /// </summary>
    public string UrlHandle(CopyAndDisplayRequest message)
    {
      // Context must be a TaskItem here; the adapter supplies the id and key the URL is built
      // from.
      var task = new TaskAdapter((TaskItem)message.Context);
      return UrlService.GetTaskUrl(task.TaskId, task.TaskKey).ToString();
    }

    public void ProjectHandle(CopyAndDisplayRequest message)
    {
      // The template is filled from whichever Outlook item type matches; an unmatched context
      // still opens the project window with an empty template.
      var project = new ProjectDetailsViewModel.ProjectTemplate();

      if (message.Context is TaskItem)
      {
        var outlookTask = (TaskItem)message.Context;
        string body = _outlookConnection.Application.GetSafeTaskBody(outlookTask);
        project.Name = outlookTask.Subject;
        // Plain-text line breaks become HTML breaks, so "a\nb" becomes "a<br></br>b"; a null body
        // gives an empty description.
        project.Description = (body != null) ? body.Replace("\n", "<br></br>") : string.Empty;
        project.StartDate = outlookTask.StartDate;
        project.EndDate = outlookTask.DueDate;
        // Attachments and recipients are copied in separate reported blocks, each with its own
        // lambda.
        _logger.DoWithReport(() =>
        {
          CopyProjectAttachments(project, outlookTask.Attachments.Cast<object>().Select(attachment => attachment as Attachment).ToArray());
        });
        _logger.DoWithReport(() =>
        {
          CopyRecipients(project, outlookTask.Recipients);
        });
      }
      else if (message.Context is MailItem)
      {
        var outlookMail = (MailItem) message.Context;
        project.Name = outlookMail.Subject;
        // Header for the description: sender name and email, the received time as a long date ("D"
        // format), and the subject, inserted into the mail's HTML body by the line after next.
        string temp = $@"<div><strong>From:</strong> {outlookMail.SenderName} [{outlookMail.Sender.GetAddressEntryEmail()}]<br /><strong>Date:</strong> {outlookMail.ReceivedTime:D}<br /><strong>Subject:</strong> {outlookMail.Subject} <br /><br /></div>";
        StringBuilder body = new StringBuilder(outlookMail.HTMLBody);
        body = TaskDetailsViewModel.InsertConvertedFromHeader(body, temp);
        project.Description = body.ToString();
        // A mail flagged as a task keeps its task dates; otherwise the project starts today at
        // midnight and no end date is set.
        if (outlookMail.IsMarkedAsTask)
        {
          project.StartDate = outlookMail.TaskStartDate;
          project.EndDate = outlookMail.TaskDueDate;
        }
        else
        {
          project.StartDate = DateTime.Now.Date;
        }
        _logger.DoWithReport(() =>
        {
          CopyProjectAttachments(project, outlookMail.GetMailAttachments());
        });
        _logger.DoWithReport(() =>
        {
          CopyRecipients(project, outlookMail.Recipients);
          // After the recipients, the sender's email is added as a member too.
          CopyAddressEntry(project, outlookMail.Sender);
        });
      }
      else if (message.Context is AppointmentItem)
      {
        var outlookAppointment = (AppointmentItem)message.Context;
        string body = _outlookConnection.Application.GetSafeAppointmentBody(outlookAppointment);
        project.Name = outlookAppointment.Subject;
        project.Description = (body != null) ? body.Replace("\n", "<br></br>") : string.Empty;
        project.StartDate = outlookAppointment.Start;
        project.EndDate = outlookAppointment.End;
        _logger.DoWithReport(() =>
        {
          CopyRecipients(project, outlookAppointment.Recipients);
        });
        _logger.DoWithReport(() =>
        {
          CopyProjectAttachments(project, outlookAppointment.Attachments.Cast<object>().Select(attachment => attachment as Attachment).ToArray());
        });
      }
      else if (message.Context is NoteItem)
      {
        var outlookNote = (NoteItem)message.Context;
        // A note gives only a description; no name or dates are set.
        project.Description = (outlookNote.Body != null) ? outlookNote.Body.Replace("\n", "<br></br>") : string.Empty;
      }
      var createProjectViewModel = IoC.Get<ProjectDetailsViewModel>();
      createProjectViewModel.TemplateProject = project;
      _windowManager.ShowWindow(createProjectViewModel);
    }

    private void CopyProjectAttachments(ProjectDetailsViewModel.ProjectTemplate newProject, Attachment[] attachments)
    {
      // The list is created before the settings check, so Attachments is non-null after this call
      // even when nothing is copied.
      if (newProject.Attachments == null)
      {
        newProject.Attachments = new List<string>();
      }
      if (!SettingsManager.Current.ConvertToSettings.IncludeAttachments)
      {
        return;
      }
      // Each attachment is saved to a local file and its path listed. For example, with
      // attachments included, embedded images off and file attachments on, only non-embedded
      // attachments are kept.
      foreach (var attachment in attachments)
      {
        try
        {
          if (attachment.IsEmbedded() && !SettingsManager.Current.ConvertToSettings.IncludeEmbeddedImages)
          {
            continue;
          }
          if (!attachment.IsEmbedded() && !SettingsManager.Current.ConvertToSettings.IncludeFileAttachments)
          {
            continue;
          }
          var attachmentAdapter = new AttachmentAdapter(attachment);
          var localFileName = attachmentAdapter.SaveAsLocalFile();
          newProject.Attachments.Add(localFileName);
        }
        catch (Exception exception)
        {
          // A failing attachment is logged and skipped; the remaining ones are still tried.
          _logger.Warn(exception, "Error copying project attachments.");
        }
      }
    }

    void CopyRecipients(ProjectDetailsViewModel.ProjectTemplate newProject, Recipients recipients)
    {
      if (newProject.Members == null)
      {
        newProject.Members = new List<string>();
      }
      // Members get each recipient's display name; a recipient that fails is logged and the loop
      // goes on.
      foreach (Recipient recipient in recipients)
      {
        try
        {
          var recipientAdapter = new RecipientAdapter(recipient);
          newProject.Members.Add(recipientAdapter.DisplayName);
        }
        catch (Exception exception)
        {
          _logger.Warn(exception, "Error copying projects recipients.");
        }
      }
    }

    public TaskAdapter CreateNewObservedTask(int taskType)
    {
      // New tasks are created in the store's Projects folder with the product's task message
      // class.
      var projectsFolder = _outlookConnection.Store.RootFolder.Projects;
      var newTaskItem = _outlookConnection.Store.CreateItem<TaskItem>(projectsFolder, ProductInfo.Current.TaskMessageClass);
      newTaskItem.MessageClass = ProductInfo.Current.TaskMessageClass;
      // -1 means no task type: the adapter is created without setting TaskTypeId or TaskTypeName.
      // Otherwise the name is the number as text, e.g. 7 gives "7".
      var newTask = taskType != -1 ? new TaskAdapter(newTaskItem, isnotify: true) { TaskTypeId = taskType, TaskTypeName = taskType.ToString("G") } : new TaskAdapter(newTaskItem, isnotify: true);
      _logger.Debug("New task created. [{0}], MessageClass: {1}", newTask, newTaskItem.MessageClass);
      return newTask;
    }

    public TaskAdapter CopyNewTask(object item, int taskType)
    {
      _logger.Debug("Convert into activity request.");
      if (item is TaskItem)
      {
        var outlookTask = (TaskItem)item;
        // The body is read before the new task item is created.
        string body = _outlookConnection.Application.GetSafeTaskBody(outlookTask);
        var newTask = CreateNewObservedTask(taskType);
        newTask.Name = outlookTask.Subject;
        // Task, appointment and note bodies get the same newline-to-HTML-break conversion as in
        // ProjectHandle.
        newTask.Description = (body != null) ? body.Replace("\n", "<br></br>") : string.Empty;
        newTask.StartDate = outlookTask.StartDate;
        newTask.EndDate = outlookTask.DueDate;
        // Progress comes from the source task's percent complete, and importance is set on the
        // underlying task item.
        newTask.Progress = outlookTask.PercentComplete;
        newTask.TaskItem.Importance = outlookTask.Importance;
        _logger.DoWithReport(() =>
        {
          CopyAttachments(newTask, outlookTask.Attachments.Cast<object>().Select(attachment => attachment as Attachment).ToArray());
        });
        _logger.DoWithReport(() =>
        {
          CopyRecipients(newTask, outlookTask.Recipients);
        });
        return newTask;
      }
      if (item is MailItem)
      {
        var outlookMail = (MailItem)item;
        var newTask = CreateNewObservedTask(taskType);
        newTask.Name = outlookMail.Subject;
        // Takes the HTML body for HTML mails and the plain body otherwise; if that yields null, it
        // falls back to the plain body.
        var body = _logger.DoAndHandleAsCriticalException(() => (outlookMail.BodyFormat == OlBodyFormat.olFormatHTML ? outlookMail.HTMLBody : outlookMail.Body))
                   ?? _logger.DoAndHandleAsCriticalException(() => outlookMail.Body);

        var newBody = TaskDetailsViewModel.GenerateConvertedEmailBody(outlookMail.Subject, outlookMail.SenderName, outlookMail.Sender.GetAddressEntryEmail(), body, outlookMail.ReceivedTime);
        newTask.Description = newBody;
        newTask.TaskItem.Importance = outlookMail.Importance;

        if (outlookMail.IsMarkedAsTask)
        {
          newTask.StartDate = outlookMail.TaskStartDate;
          newTask.EndDate = outlookMail.TaskDueDate;
        }
        else
        {
          // A mail not flagged as a task starts at its received time, unlike the project path,
          // which uses today's date.
          newTask.StartDate = outlookMail.ReceivedTime;
        }
        // Records which mail the task came from by the mail's Outlook entry id.
        newTask.ConvertedFromEntryID = outlookMail.EntryID;

        if (SettingsManager.Current.ConvertToSettings.AddEmailAsAttachment)
        {
          // The subject, escaped for use in a file name, is the saved copy's name without
          // extension.
          var nameWithoutExtension = outlookMail.Subject.EscapeForFileName();
          try
          {
            string filename = MailItemLink.SaveToFile(outlookMail, nameWithoutExtension);
            newTask.TaskItem.Attachments.Add(filename, Type.Missing, Type.Missing, Type.Missing);
            // The saved mail file is deleted right after it is attached; if saving or attaching
            // throws, the error is logged, the deletion is skipped and the task is still returned.
            System.IO.File.Delete(filename);
          }
          catch (Exception exception)
          {
            _logger.Error(exception, "An error occurred while saving email as '{0}'.",nameWithoutExtension);
          }
        }
        _logger.DoWithReport(() =>
        {
          CopyAttachments(newTask, outlookMail.GetMailAttachments());
        });
        _logger.DoWithReport(() =>
        {
          CopyRecipients(newTask, outlookMail.Recipients);
          // The sender's email is added as a task recipient after the mail's recipients, inside
          // the same reported block.
          CopyAddressEntry(newTask, outlookMail.Sender);
        });

        return newTask;
      }
      if (item is AppointmentItem)
      {
        var outlookAppointment = (AppointmentItem)item;
        string body = _outlookConnection.Application.GetSafeAppointmentBody(outlookAppointment);
        var newTask = CreateNewObservedTask(taskType);
        newTask.Name = outlookAppointment.Subject;
        newTask.Description = (body != null) ? body.Replace("\n", "<br></br>") : string.Empty;
        newTask.StartDate = outlookAppointment.Start;
        newTask.EndDate = outlookAppointment.End;
        newTask.TaskItem.Importance = outlookAppointment.Importance;
        _logger.DoWithReport(() =>
        {
          CopyRecipients(newTask, outlookAppointment.Recipients);
        });
        _logger.DoWithReport(() =>
        {
          CopyAttachments(newTask, outlookAppointment.Attachments.Cast<object>().Select(attachment => attachment as Attachment).ToArray());
        });
        return newTask;
      }
      if (item is NoteItem)
      {
        var outlookNote = (NoteItem)item;
        var newTask = CreateNewObservedTask(taskType);
        newTask.Description = (outlookNote.Body != null) ? outlookNote.Body.Replace("\n", "<br></br>") : string.Empty;
        return newTask;
      }
      // Any other item type yields null, which CopyNewTaskAndDisplay checks before displaying.
      _logger.Debug("An attempt to convert not a TaskItem nor a MailItem");
      return null;
    }

    public void CopyNewTaskAndDisplay(object item, int taskType)
    {
      var newTask = CopyNewTask(item, taskType);
      if (newTask != null)
      {
        try
        {
          // The message class is checked again before display; a failure here is only logged at
          // debug level and the task is still displayed.
          if (newTask.TaskItem.MessageClass != ProductInfo.Current.TaskMessageClass)
          {
            newTask.TaskItem.MessageClass = ProductInfo.Current.TaskMessageClass;
          }
        }
        catch (Exception e)
        {
          _logger.Debug(e, "CopyNewTaskAndDisplay(). check exception");
        }
        newTask.Display();
      }
    }

    /// <summary>
    /// Same settings filters as CopyProjectAttachments, but each saved local file is added to the
    /// task item's attachments instead of a path list.
    /// </summary>
    private static void CopyAttachments(TaskAdapter newTask, Attachment[] attachments)
    {
      if (!SettingsManager.Current.ConvertToSettings.IncludeAttachments)
      {
        return;
      }
      foreach (var attachment in attachments)
      {
        try
        {
          if (attachment.IsEmbedded() && !SettingsManager.Current.ConvertToSettings.IncludeEmbeddedImages)
          {
            continue;
          }
          if (!attachment.IsEmbedded() && !SettingsManager.Current.ConvertToSettings.IncludeFileAttachments)
          {
            continue;
          }
          var attachmentAdapter = new AttachmentAdapter(attachment);
          newTask.TaskItem.Attachments.Add(attachmentAdapter.SaveAsLocalFile(), Type.Missing, Type.Missing, Type.Missing);
        }
        catch (Exception exception)
        {
          _logger.Warn(exception, "Error copying task attachments.");
        }
      }
    }

    private static void CopyRecipients(TaskAdapter newTask, Recipients recipients)
    {
      foreach (Recipient recipient in recipients)
      {
        try
        {
          var recipientAdapter = new RecipientAdapter(recipient);
          // Recipients are added to the task item by display name; each failure is logged and the
          // loop continues.
          newTask.TaskItem.Recipients.Add(recipientAdapter.DisplayName);
        }
        catch (Exception exception)
        {
          _logger.Warn(exception, "Error copying task recipients.");
        }
      }
    }

    private static void CopyAddressEntry(TaskAdapter newTask, AddressEntry adress)
    {
        // Unlike the project overload, this has no try block, so a failure propagates to the
        // caller's reported block.
        newTask.TaskItem.Recipients.Add(adress.GetAddressEntryEmail());
    }

    void CopyAddressEntry(ProjectDetailsViewModel.ProjectTemplate newProject, AddressEntry adress)
    {
      // Members are initialised first, so the list exists even if reading the sender's email fails
      // and only a warning is logged.
      if (newProject.Members == null)
      {
        newProject.Members = new List<string>();
      }
      try
      {
        var  value = adress.GetAddressEntryEmail();
        newProject.Members.Add(value);
      }
      catch (Exception exception)
      {
        _logger.Warn(exception, "Error copying projects AddressEntry.");
      }
    }
  }
}
