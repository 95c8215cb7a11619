using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;

namespace Evtalix.Office.Outlook.Repositories;

/// <summary>
/// Users kept as contacts of the user message class.
/// </summary>
public interface IContactRepository : IOutlookRepository<User, IContactAdapter>
{
	string MessageClass { get; }
}
