namespace Evtalix.Services.Messages
{
	/// <summary>
	/// Reports one item that failed to be written, keyed by its entry id.
	/// </summary>
	public class ErrorTaskWrite
    {
        /// <summary>
        /// Outlook item entry id
        /// </summary>
        public string EntryId { get; set; }
        /// <summary>
        /// Error ocuured during the attempt of writing
        /// </summary>
        public string Error { get; set; }
	}
}
