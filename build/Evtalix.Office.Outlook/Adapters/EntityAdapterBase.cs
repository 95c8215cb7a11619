using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.OutlookIntegration;
using static Evtalix.Office.Outlook.Suppressor;
using NLog;
using System;
using System.Runtime.InteropServices;
using MSOutlook = Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Adapters
{
	/// <summary>
	/// This is the base for adapters that wrap an Outlook item raising ItemEvents_10 events. It
	/// adds an entity Id and Name, deletion, and typed custom user fields.
	/// </summary>
	public abstract class EntityAdapterBase : ReactiveItemAdapter, IEntityAdapter
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		protected EntityAdapterBase(MSOutlook.ItemEvents_10_Event item) : base(item)
		{
			// The item is checked only after the base constructor has already received it.
			if (item == null)
				throw new ArgumentNullException(nameof(item));
		}

		public abstract int Id { get; set; }
		public abstract string Name { get; set; }

		public virtual bool UnRead { get => ((dynamic)Item).UnRead; set => ((dynamic)Item).UnRead = value; }

		/// <summary>
		/// This flag has no effect on the Outlook item. It only raises a change notification for
		/// bound views.
		/// </summary>
		private bool _forceUnReadFalse;

		public bool ForceUnReadFalse
		{
			get
			{
				return _forceUnReadFalse;
			}

			set
			{
				if (_forceUnReadFalse == value)
					return;

				_forceUnReadFalse = value;
				NotifyOfPropertyChange("ForceUnReadFalse");
			}
		}

		/// <summary>
		/// An item that has never been saved has no EntryID, so a null or empty ID marks it as new.
		/// </summary>
		public virtual bool IsNewItem => string.IsNullOrEmpty(EntryID);

		private MSOutlook.UserProperties UserProperties => ((dynamic)Item).UserProperties;

		public void Display()
		{
			((dynamic)Item).Display();
		}

		/// <summary>
		/// Delete is called twice through dynamic dispatch. The first call is allowed to throw. A
		/// COMException from the second call is ignored, so an item already gone does not fail the
		/// call.
		/// </summary>
		public void Delete()
		{
			dynamic item = Item;

			item.Delete();
			try
			{
				item.Delete();
			}
			catch (COMException)
			{
			}
		}

		/// <summary>
		/// A COMException anywhere in this block is logged as a warning and never reaches the
		/// caller. The owner parameter is not used here.
		/// </summary>
		public void SafeDelete(OutlookStore owner)
		{
			try
			{
				dynamic item = Item;

				// mark as deleted in case item will be left in Outlook
				using (Global.SuppressFor(Id))
				{
					// The subject is tagged and the item marked read before deletion. If the item
					// survives in Outlook, it then shows as deleted and does not count as unread.
					item.Subject = item.Subject + " [deleted]";
					item.UnRead = false;
					item.Delete();
					try
					{
						item.Delete();
					}
					catch (COMException)
					{
					}
				}
			}
			catch (COMException ex)
			{
				_logger.Warn(ex, "Item.SafeDelete() exception");
			}
		}

		/// <summary>
		/// Sets a custom user field on the outlook item.
		/// </summary>
		/// <param name="name">Name of the field to be set.</param>
		/// <param name="value">Value of the field to be set.</param>
		/// <param name="addToFolder">Should this field be added to the folder if not existing. </param>
		public void SetUserField(string name, string value, bool addToFolder = true)
		{
			// The wrapper is disposed right after the write, so no COM reference to the user
			// property outlives the call.
			using (var userField =
				new UserPropertyWrapper<string>(UserProperties, name,
					MSOutlook.OlUserPropertyType.olText, addToFolder))
			{
				userField.Value = value;
			}
		}

		/// <summary>
		/// Sets a custom user field on the outlook item.
		/// </summary>
		/// <param name="name">Name of the field to be set.</param>
		/// <param name="value">Value of the field to be set.</param>
		/// <param name="addToFolder">Should this field be added to the folder if not existing. </param>
		public void SetUserField(string name, bool value, bool addToFolder = true)
		{
			using (var userField =
				new UserPropertyWrapper<bool>(UserProperties, name,
					MSOutlook.OlUserPropertyType.olYesNo, addToFolder))
			{
				userField.Value = value;
			}
		}

		/// <summary>
		/// Sets a custom user field on the outlook item.
		/// </summary>
		/// <param name="name">Name of the field to be set.</param>
		/// <param name="value">Value of the field to be set.</param>
		/// <param name="addToFolder">Should this field be added to the folder if not existing. </param>
		public void SetDateTimeUserField(string name, DateTime? value, bool addToFolder = true, bool shortDate = false)
		{
			using (var userField =
				new UserPropertyWrapper<DateTime>(UserProperties, name,
					MSOutlook.OlUserPropertyType.olDateTime, addToFolder)
				{
					UseShortDate = shortDate
				})
			{
				// A null date is converted with ToOutlookDateTime before the write, because the
				// olDateTime field holds a DateTime rather than a nullable.
				userField.Value = value.ToOutlookDateTime();
			}
		}

		/// <summary>
		/// Gets a custom user field from the outlook item.
		/// </summary>
		/// <param name="name">Name of the field to be read.</param>
		public DateTime? GetDateTimeUserField(string name)
		{
			// Reading also passes addToFolder true, so reading a missing field may create it.
			using (var userField =
				new UserPropertyWrapper<DateTime>(UserProperties, name,
					MSOutlook.OlUserPropertyType.olDateTime, true))
			{
				return userField.Value.WrapOutlookDateTime();
			}
		}

		public void SetCustomField(string name, bool value, bool addToFolder = true)
		{
			SetCustomField(name, value, addToFolder, MSOutlook.OlUserPropertyType.olYesNo);
		}

		public void SetCustomField(string name, string value, bool addToFolder = true)
		{
			SetCustomField(name, value, addToFolder, MSOutlook.OlUserPropertyType.olText);
		}

		public void SetCustomField(string name, DateTime value, bool addToFolder = true)
		{
			// The round trip through WrapOutlookDateTime and back normalises the value the same
			// way dates read from Outlook are handled.
			SetCustomField(name, value.WrapOutlookDateTime().ToOutlookDateTime(), addToFolder, MSOutlook.OlUserPropertyType.olDateTime);
		}

		private void SetCustomField<T>(string name, T value, bool addToFolder = true, MSOutlook.OlUserPropertyType type = MSOutlook.OlUserPropertyType.olText)
		{
			try
			{
				// UseShortDate is always on here, unlike SetDateTimeUserField where the caller
				// chooses.
				using (var userField = new UserPropertyWrapper<T>(UserProperties, name, type, addToFolder)
				{
					UseShortDate = true
				})
				{
					userField.Value = value;
				}
			}
			catch (COMException e)
			{
				// The failure is logged with the field name and then rethrown, so callers still
				// see the COMException.
				_logger.Error(e, "An error while set CF " + name);
				throw;
			}
		}
	}
}
