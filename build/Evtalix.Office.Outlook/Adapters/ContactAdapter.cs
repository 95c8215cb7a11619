/*
 * Presents an Outlook contact as a user: name, company, job title and first e-mail address map to
 * contact fields, and picture calls pass straight to the item. The user id lives in an integer
 * user property reached through a UserPropertyWrapper, and Id is an alias for UserId, which reads
 * 0 when no id is stored. The constructor overwrites the item's MessageClass with the given value.
 * Dispose disposes the wrapper, releases the UserProperties COM object, then runs the base
 * cleanup.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Evtalix.Office.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System.Linq.Expressions;

namespace Evtalix.Office.Outlook.Adapters
{
	[DebuggerDisplay( "Adapter.User.{Name}" )]
	public class ContactAdapter : EntityAdapterBase, IContactAdapter
	{
		public static readonly string PropertyID = Properties.OlResx.AddinConstants_UserId;

		private UserProperties _userProperties;
		private readonly UserPropertyWrapper<int?> _userIdProperty;

		protected ContactItem ContactItem => (ContactItem)Item;

		public ContactAdapter( ContactItem contactItem, string messageClass  )
			: base(contactItem)
		{
			// Set before the user-property wrapper is created.
			ContactItem.MessageClass = messageClass;
			// Create userIDProperty then bind that property's set event
			// to the base class notify of property change event for UserId
			_userProperties = contactItem.UserProperties;
			// Same setup as in CalendarEventAdapter, except that the last argument is true; the
			// callback raises the UserId change notification.
			_userIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, PropertyID, () => NotifyOfPropertyChange(() => UserId), OlUserPropertyType.olInteger, true) { DoNotFormatIntegerType = true };
		}

		public override string Name
		{
			get { return ContactItem.FullName; }
			set
			{
				// Both fields get the same value, while reading returns only FullName.
				ContactItem.FullName          = value;
				ContactItem.Email1DisplayName = value;
			}
		}

		public string CustomerName
		{
			get { return ContactItem.CompanyName; }
			set { ContactItem.CompanyName = value; }
		}

		public string RoleName
		{
			get { return ContactItem.JobTitle; }
			set { ContactItem.JobTitle = value; }
		}

		public string EMail
		{
			get { return ContactItem.Email1Address; }
			set { ContactItem.Email1Address = value; }
		}

		public bool HasPicture => ContactItem.HasPicture;

		public int UserId
		{
			get { return _userIdProperty.Value ?? 0; }
			set { _userIdProperty.Value = value; }
		}

		public void AddPicture( string fileName )
		{
			ContactItem.AddPicture(fileName);
		}

		public void RemovePicture()
		{
			ContactItem.RemovePicture();
		}

		public void AddBusinessCardLogoPicture( string fileName )
		{
			ContactItem.AddBusinessCardLogoPicture(fileName);
		}

		public override int Id
		{
			get { return UserId; }
			set { UserId = value; }
		}

		public override string ToString()
		{
			return string.Format( "User {0} (ID:{1})", Name, Id );
		}

		public override void Dispose()
		{
			_userIdProperty.Dispose();
			// The collection is released only here, after the wrapper that uses it is disposed.
			if (Marshal.IsComObject(_userProperties)) Marshal.ReleaseComObject( _userProperties );
			_userProperties = null;
			base.Dispose();
		}
	}
}
