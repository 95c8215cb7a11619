/*
 * Presents an Outlook contact as a customer record. Most customer fields read and write straight
 * through to business fields of the ContactItem. The two address lines are merged into its
 * OtherAddress. The numeric customer reference is kept in a custom user property whose change
 * raises a notice for CustomerId. Id, CustomerId and CustomerRef all derive from the one
 * CustomerID string on the contact.
 */
using System.Diagnostics;
using Evtalix.Services;
using Microsoft.Office.Interop.Outlook;
using OutlookResx = Evtalix.Office.Outlook.Properties.OlResx;

namespace Evtalix.Office.Outlook.Adapters
{
	[DebuggerDisplay("Adapter.Customer.{" + nameof(Name) + "}")]
	public class CustomerAdapter : EntityAdapterBase, ICustomerAdapter
	{
		public static readonly string PropertyID = OutlookResx.AddinConstants_CustomerRefId;

		private UserProperties _userProperties;

		/// <summary>
		/// Cached address lines that live only in this adapter instance, so each address setter
		/// rebuilds OtherAddress from both.
		/// </summary>
		private string _address1;
		private string _address2;

		private readonly UserPropertyWrapper<int?> _customerRefProperty;

		protected ContactItem ContactItem => (ContactItem) Item;

		/// <summary>
		/// Wrapping a contact always overwrites its job title and message class, also for a contact
		/// that already exists in Outlook.
		/// </summary>
		public CustomerAdapter(ContactItem contactItem, string messageClass) : base(contactItem)
		{
			contactItem.JobTitle = OutlookResx.AddinConstants_Customer_JobTitle;
			contactItem.MessageClass = messageClass;

			_userProperties = contactItem.UserProperties;

			// When the stored reference changes, the callback raises a change notice for
			// CustomerId rather than for CustomerRef.
			_customerRefProperty = new UserPropertyWrapper<int?>(
				this,
				_userProperties,
				PropertyID,
				() => NotifyOfPropertyChange(() => CustomerId),
				OlUserPropertyType.olInteger,
				true
			)
			{
				DoNotFormatIntegerType = true
			};
		}

		#region Overrides of IEntityAdapter

		public override string Name
		{
			get { return ContactItem.FullName; }

			set { ContactItem.FullName = value; }
		}

		#endregion

		#region Implementation of ICustomerAdapter

		public string Description
		{
			get { return ContactItem.Body; }
			set { ContactItem.Body = value; }
		}

		public string Address1
		{
			// Returns the joined text of both lines, not only the first: after Address1 = "1 Main
			// St" and Address2 = "Suite 4" this yields "1 Main St Suite 4".
			get { return ContactItem.OtherAddress; }
			set
			{
				_address1 = value;
				// While Address2 is still null the interpolation leaves a trailing space, for
				// example "1 Main St ".
				ContactItem.OtherAddress = $"{_address1} {_address2}";
			}
		}

		public string Address2
		{
			// The second line as set here; OtherAddress holds both lines joined.
			get { return _address2; }
			set
			{
				_address2 = value;
				ContactItem.OtherAddress = $"{_address1} {_address2}";
			}
		}

		public string City
		{
			get { return ContactItem.BusinessAddressCity; }
			set { ContactItem.BusinessAddressCity = value; }
		}

		public string State
		{
			get { return ContactItem.BusinessAddressState; }
			set { ContactItem.BusinessAddressState = value; }
		}

		public string Country
		{
			get { return ContactItem.BusinessAddressCountry; }
			set { ContactItem.BusinessAddressCountry = value; }
		}

		public string PostalCode
		{
			get { return ContactItem.BusinessAddressPostalCode; }
			set { ContactItem.BusinessAddressPostalCode = value; }
		}

		public string Phone1
		{
			get { return ContactItem.BusinessTelephoneNumber; }
			set { ContactItem.BusinessTelephoneNumber = value; }
		}

		public string Phone2
		{
			get { return ContactItem.Business2TelephoneNumber; }
			set { ContactItem.Business2TelephoneNumber = value; }
		}

		public string Fax
		{
			get { return ContactItem.BusinessFaxNumber; }
			set { ContactItem.BusinessFaxNumber = value; }
		}

		public string CustomerId
		{
			get { return ContactItem.CustomerID; }
			// Writes the string to the contact and the derived integer reference together, so
			// CustomerRef follows every CustomerId change.
			set
			{
				ContactItem.CustomerID = value.ToString();
				CustomerRef = value.ToId();
			}
		}

		public int CustomerRef
		{
			// A null stored value reads as 0.
			get { return _customerRefProperty.Value.GetValueOrDefault(); }
			set { _customerRefProperty.Value = value; }
		}

		#endregion

		public override int Id
		{
			// Derived from the CustomerID string on each read; writing goes back through the
			// CustomerId setter, which also refreshes CustomerRef.
			get { return CustomerId.ToId(); }
			set { CustomerId = value.ToStringId(); }
		}

		public override string ToString()
		{
			return $"Customer {Name} (ID:{Id})";
		}

	}
}
