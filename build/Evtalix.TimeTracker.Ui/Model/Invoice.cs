/*
 * Defines an invoice record that sqlite-net maps to the Invoices table and that raises a change
 * notification from each property setter through NotifyObjectBase. Every setter first compares the
 * new value with the stored one, using ordinal comparison for strings, and returns early on a
 * match, so assigning an unchanged value raises nothing. TotalHours is left out of the table, and
 * callers set it rather than having it computed here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evtalix.Framework;
using SQLite;

namespace Evtalix.TimeTracker.Ui.Model
{
	[Table("Invoices")]
	public class Invoice : NotifyObjectBase
	{
		private double _totalHours;

		/// <summary>
		/// Ignore keeps this out of the Invoices table, so its value lives only in memory and is
		/// lost when the invoice is reloaded.
		/// </summary>
		[Ignore]
		public double TotalHours
		{
			get { return _totalHours; }
			set
			{
				if (_totalHours == value) return;
				_totalHours = value;
				NotifyOfPropertyChange(nameof(TotalHours));
			}
		}

		private int _invoiceId;

		[AutoIncrement, PrimaryKey]
		public int InvoiceId
		{
			get { return _invoiceId; }
			set
			{
				if (_invoiceId == value) return;
				_invoiceId = value;
				NotifyOfPropertyChange(nameof(InvoiceId));
				// Mirrors the numeric key into the string Id, e.g. 12 becomes "12"; Id has no
				// Ignore attribute, so it is also stored as its own column.
				Id = value.ToString();
			}
		}

		private string _id;

		public string Id
		{
			get { return _id; }
			set
			{
				if (string.Equals(_id, value, StringComparison.Ordinal)) return;
				_id = value;
				NotifyOfPropertyChange(nameof(Id));
			}
		}

		private string _name;

		public string Name
		{
			get { return _name; }
			set
			{
				if (string.Equals(_name, value, StringComparison.Ordinal)) return;
				_name = value;
				NotifyOfPropertyChange(nameof(Name));
			}
		}

		private DateTime _invoiceDate;

		public DateTime InvoiceDate
		{
			get { return _invoiceDate; }
			set
			{
				if (DateTime.Equals(_invoiceDate, value)) return;
				_invoiceDate = value;
				NotifyOfPropertyChange(nameof(InvoiceDate));
			}
		}

		private string _customer;

		public string Customer
		{
			get { return _customer; }
			set
			{
				if (string.Equals(_customer, value, StringComparison.Ordinal)) return;
				_customer = value;
				NotifyOfPropertyChange(nameof(Customer));
			}
		}

		private string _toAddress;

		[DataType(DataType.MultilineText)]
		public string ToAddress
		{
			get { return _toAddress; }
			set
			{
				if (string.Equals(_toAddress, value, StringComparison.Ordinal)) return;
				_toAddress = value;
				NotifyOfPropertyChange(nameof(ToAddress));
			}
		}

		private string _fromAddress;

		[DataType(DataType.MultilineText)]
		public string FromAddress
		{
			get { return _fromAddress; }
			set
			{
				if (string.Equals(_fromAddress, value, StringComparison.Ordinal)) return;
				_fromAddress = value;
				NotifyOfPropertyChange(nameof(FromAddress));
			}
		}

		private string _for;

		public string For
		{
			get { return _for; }
			set
			{
				if (string.Equals(_for, value, StringComparison.Ordinal)) return;
				_for = value;
				NotifyOfPropertyChange(nameof(For));
			}
		}
	}
}
