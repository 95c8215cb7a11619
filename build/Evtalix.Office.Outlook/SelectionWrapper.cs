/*
 * Takes a snapshot of an Outlook selection. Each item is sorted by its Outlook type and by three
 * add-in filter checks into separate lists. The entry IDs of tasks, mails, notes and appointments
 * are collected along the way. Two wrappers are equal when they hold the same set of entry IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using IT = System.Collections.Generic.IList<object>;

namespace Evtalix.Office.Outlook
{

	public class SelectionWrapper : IDisposable, IEquatable<SelectionWrapper>
	{
		public List<string> EntryIDs { get; } = new List<string>();
		public IList<object> Items { get; } = new List<object>();
		public IList<TaskItem> TaskItems { get; } = new List<TaskItem>();
		public IList<object> ManagedItems { get; } = new List<object>();
		public IList<object> ManagedTaskItems { get; } = new List<object>();
		public IList<object> ManagedCalendarItems { get; } = new List<object>();
		public IList<MailItem> MailItems { get; } = new List<MailItem>();
		public IList<NoteItem> NoteItems { get; } = new List<NoteItem>();
		public IList<AppointmentItem> AppoitmentsItems { get; } = new List<AppointmentItem>();

		public SelectionWrapper()
		{
		}

		public SelectionWrapper(Selection sel)
		{
			foreach (object itemObject in sel)
			{

				Items.Add(itemObject);
				if (itemObject is TaskItem task)
				{
					EntryIDs.Add(task.EntryID);
					TaskItems.Add(task);
				}
				else if (itemObject is MailItem mail)
				{
					EntryIDs.Add(mail.EntryID);
					MailItems.Add(mail);
				}
				else if (itemObject is NoteItem note)
				{
					EntryIDs.Add(note.EntryID);
					NoteItems.Add(note);
				}
				else if (itemObject is AppointmentItem @event)
				{
					EntryIDs.Add(@event.EntryID);
					AppoitmentsItems.Add(@event);
				}

				// The three filter checks are independent, so one item may land in several managed
				// lists or in none; items of other Outlook types still reach Items and these lists
				// but add no entry ID.
				if (AddinItemsFilter.IsManagedByAddinItemFolder(itemObject))
				{
					ManagedItems.Add(itemObject);
				}
				if (AddinItemsFilter.IsValidItem(itemObject))
				{
					ManagedTaskItems.Add(itemObject);
				}
				if (AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(itemObject))
				{
					ManagedCalendarItems.Add(itemObject);
				}
			}
		}
		public void Dispose()
		{
			// Only Items is cleared; the typed and managed lists keep their references.
			Items.Clear();
		}

		public bool Equals(SelectionWrapper other)
		{
			if (other == null)
			{
				return false;
			}
			// Sorting and Distinct make order and duplicates irrelevant, so IDs B, A, A equal A,
			// B; two wrappers from the default constructor compare equal.
			return other.EntryIDs.OrderBy(x => x).Distinct().SequenceEqual(EntryIDs.OrderBy(x => x).Distinct());
		}
	}
}
