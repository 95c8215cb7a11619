/*
 * Holds a customer's record as plain data: name, description, enabled flag, postal and phone
 * contacts, rate and last change time.
 */
using System;

namespace Evtalix.EasyProjects.Client.Model
{
	public class Customer
	{
		public int CustomerID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public bool Enabled { get; set; }

		public string Address1 { get; set; }

		public string Address2 { get; set; }

		public string City { get; set; }

		public string State { get; set; }

		public string Country { get; set; }

		public string PostalCode { get; set; }

		public string Phone1 { get; set; }

		public string Phone2 { get; set; }

		public string Fax { get; set; }

		/// <summary>
		/// Nullable, so a rate that was never given stays distinct from zero.
		/// </summary>
		public decimal? HourlyRate { get; set; }

		public DateTime? LastModificationDate { get; set; }
	}
}
