/*
 * Carries no data; senders and listeners match on the message type alone.
 */
namespace Evtalix.Services.Messages
{
    public class ShowLoginDialogRequest
    {
    }
}
