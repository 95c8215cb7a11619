/*
 * Declares mail sending with subject, text and attachments; one method takes a recipient, the
 * other does not.
 */
using System.Threading.Tasks;

namespace Evtalix.Framework.Common
{
    public interface IMailService
    {
        Task SendToEvtalix(string from, string subject, string text, string[] attachments = null);

        Task Send(string to, string from, string subject, string text, string[] attachments);
    }
}
