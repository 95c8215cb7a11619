/*
 * Base contract that the task, calendar, contact and customer adapter interfaces extend: identity
 * and the new-item flag are read-only, while read state and change notification can be switched.
 * Save, Display and SafeDelete act on the item.
 */
using System;
using System.ComponentModel;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.OutlookIntegration;

namespace Evtalix.Model.Adapters
{
	public interface IEntityAdapter : INotifyPropertyChanged, IDisposable
	{
		int Id { get; }
		string EntryID { get; }
		bool UnRead { get; set; }
		bool IsNotifying { get; set; }
		bool ForceUnReadFalse { get; set; }
		bool IsNewItem { get; }
		void Save();
		void Display();
		void SafeDelete(OutlookStore owner);
		/// <summary>
		/// When a call goes through this interface, the addToFolder default of false comes from
		/// this declaration.
		/// </summary>
		void SetUserField(string name, string value, bool addToFolder = false);
		void SetUserField(string name, bool value, bool addToFolder = false);
		void SetCustomField(string name, string value, bool addToFolder = false);
		void SetCustomField(string name, bool value, bool addToFolder = false);
		void SetCustomField(string name, DateTime value, bool addToFolder = false);
	}
}
