/*
 * Immutable holder of an entity id, entry id and subject; ToString renders them as "ENTRY #entity
 * - [entry] - subject".
 */
namespace Evtalix.Office.Common.Wrappers
{
	public class EntryWrapper
	{
		public EntryWrapper(string entityId, string entryId, string subject)
		{
			EntityId = entityId;
			EntryId = entryId;
			Subject = subject;
		}
		
		public string EntityId { get; }
		public string EntryId { get; }
		public string Subject { get; }
		
		public override string ToString()
		{
			return ("ENTRY #" + this.EntityId + " - [" + this.EntryId + "] - " + this.Subject);
		}
	}
}
