using Evtalix.Framework;

namespace Evtalix.Services.Exceptions
{
    /// <summary>
    /// A change to the server was refused because the licence allows reading only.
    /// </summary>
    public class ReadOnlyLicenseException : EvtalixException, IDoNotReportABug
    {
        public ReadOnlyLicenseException(string message) : base(message)
        {
            IsUserException = true;
        }
    }
}
