using System.Diagnostics;
using System.Runtime.InteropServices;
using Evtalix.Office.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Adapters
{
	[DebuggerDisplay( "Adapter.Recipient.{Email}" )]
	public class RecipientAdapter : IRecipientAdapter
	{
		/// <summary>
		/// Email tries the address entry first, then the raw address, and returns an empty string
		/// when both throw COMException.
		/// </summary>
		public string DisplayName => Item.Name;

		protected Recipient Item { get; private set; }

		public string Email
		{
			get
			{
				try
				{
					return Item.AddressEntry?.GetAddressEntryEmail();
				}
				catch ( COMException ) { }

				try 
				{
					return Item.Address;
				}
				catch ( COMException ) { }
				
				return string.Empty;
			}
		}

		/// <summary>
		/// False when there is no item; already resolved items return true and only unresolved
		/// items call Outlook.
		/// </summary>
		public bool Resolve() =>
			( Item != null )
		 && ( Item.Resolved
		 || Item.Resolve() );

		public RecipientAdapter( Recipient recipientItem )
		{
			Item = recipientItem;
		}
	}
}
