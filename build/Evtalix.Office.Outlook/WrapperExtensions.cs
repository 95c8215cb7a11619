/*
 * Extension methods that build the matching wrapper around an Outlook selection, folder,
 * inspector, explorer or mail item. Two obsolete helpers run an action on the calling thread.
 */
using Evtalix.Framework.Extensions;
using Evtalix.TimeTracker.Addin;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Threading.Tasks;

namespace Evtalix.Office.Outlook
{
	public static class WrapperExtensions
	{
		public static SelectionWrapper Wrap(this Selection sel)
		{
			return new SelectionWrapper(sel);
		}

		public static FolderWrapper Wrap(this MAPIFolder folder)
		{
			return new FolderWrapper(folder);
		}

		public static InspectorWrapper Wrap(this Inspector inspector)
		{
			return new InspectorWrapper(inspector);
		}

		public static ExplorerWrapper Wrap(this Explorer explorer)
		{
			return new ExplorerWrapper(explorer);
		}

		public static MailItemWrapper Wrap(this MailItem mailItem)
		{
			return new MailItemWrapper(mailItem);
		}

		[Obsolete]
		public static Task DoInSTAAsync(this OlApplicationWrapper obj, Func<Task> action)
		{
			// The action's task is returned as is, with no thread switch.
			return action.Invoke();
		}

		[Obsolete]
		public static Task DoInSTAAsync(this OlApplicationWrapper obj, Action action)
		{
			action.Invoke();
			// The action has already run synchronously, so an exception surfaces directly and a
			// completed task is returned.
			return Task.FromResult(true);
		}
	}
}
