/*
 * Holds one invoice as a row of the SQLite "Invoices" table, with properties that call
 * NotifyOfPropertyChange so bound views can update. Each setter compares the new value with its
 * field and returns early when they are equal, so a notification is sent only on a real change. Id
 * is derived from InvoiceId and is not stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evtalix.Model;
using SQLite;

namespace Evtalix.TimeSpent.Ui.Model
{
    [Table("Invoices")]
    public class Invoice : EntityBase
    {
        private double totalHours;

        private int invoiceId;

        private string name;

        private DateTime invoiceDate;

        private string customer;

        private string toAddress;

        private string fromAddress;

        private string forText;

        /// <summary>
        /// Id is read-only and forwards to InvoiceId, and [Ignore] keeps it out of the table's
        /// columns.
        /// </summary>
        [Ignore]
        public override int Id {
            get { return InvoiceId; }
        }
        /// <summary>
        /// [Ignore] means TotalHours is not saved with the row, so it holds 0 after a load until
        /// something sets it.
        /// </summary>
        [Ignore]
        public double TotalHours {
            get => totalHours;
            set {
                // Exact double equality: setting 7.5 twice notifies once, but 7.5 then 7.50000001
                // notifies again.
                if (totalHours == value) return;
                totalHours = value;
                this.NotifyOfPropertyChange("TotalHours");
            }
        }
        [PrimaryKey]
        [AutoIncrement]
        public int InvoiceId {
            get => invoiceId;
            set {
                if (invoiceId == value) return;
                invoiceId = value;
                // Id is raised as well because its value comes from this field.
                this.NotifyOfPropertyChange("Id");
                this.NotifyOfPropertyChange("InvoiceId");
            }
        }
        public override string Name {
            get => name;
            set {
                // Ordinal comparison makes "Acme" to "acme" count as a change, while null to null
                // does not.
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                this.NotifyOfPropertyChange("Name");
            }
        }
        public DateTime InvoiceDate
        {
            get => invoiceDate;
            set
            {
                // DateTime.Equals compares ticks and ignores Kind, so the same ticks with a
                // different Kind raise nothing.
                if (DateTime.Equals(invoiceDate, value)) return;
                invoiceDate = value;
                this.NotifyOfPropertyChange("InvoiceDate");
            }
        }
        public string Customer
        {
            get => customer;
            set
            {
                if (string.Equals(customer, value, StringComparison.Ordinal)) return;
                customer = value;
                this.NotifyOfPropertyChange("Customer");
            }
        }
        [DataType(DataType.MultilineText)]
        public string ToAddress
        {
            get => toAddress;
            set
            {
                if (string.Equals(toAddress, value, StringComparison.Ordinal)) return;
                toAddress = value;
                this.NotifyOfPropertyChange("ToAddress");
            }
        }
        [DataType(DataType.MultilineText)]
        public string FromAddress
        {
            get => fromAddress;
            set
            {
                if (string.Equals(fromAddress, value, StringComparison.Ordinal)) return;
                fromAddress = value;
                this.NotifyOfPropertyChange("FromAddress");
            }
        }
        public string For
        {
            get => forText;
            set
            {
                if (string.Equals(forText, value, StringComparison.Ordinal)) return;
                forText = value;
                this.NotifyOfPropertyChange("For");
            }
        }
    }
}
