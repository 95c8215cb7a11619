using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

/// <summary>
/// Customers kept as contacts of the customer message class.
/// </summary>
public interface ICustomerRepository : IOutlookRepository<Customer, ICustomerAdapter>
{
	string MessageClass { get; }
}
