/*
 * Editable customer contract on the common entity adapter; every field, CustomerId included, is a
 * read-write string, so ids, postal codes and phone numbers get no numeric type here.
 */
using System;
using System.ComponentModel;
using Evtalix.Model.Adapters;

namespace Evtalix.Office.Outlook.Adapters
{
	public interface ICustomerAdapter : IEntityAdapter, INotifyPropertyChanged, IDisposable
	{
		string CustomerId { get; set; }
		string Name { get; set; }
		string Description { get; set; }
		string Address1 { get; set; }
		string Address2 { get; set; }
		string City { get; set; }
		string State { get; set; }
		string Country { get; set; }
		string PostalCode { get; set; }
		string Phone1 { get; set; }
		string Phone2 { get; set; }
		string Fax { get; set; }
	}
}
