
namespace Evtalix.Framework
{
    /// <summary>
    /// Marked with IDoNotReportABug like the other expected-condition exceptions.
    /// </summary>
    public class NotConfiguredException : EvtalixException, IDoNotReportABug
    {
        public NotConfiguredException()
        {

        }

        public NotConfiguredException(string message) : base(message)
        {
        }
    }
}
