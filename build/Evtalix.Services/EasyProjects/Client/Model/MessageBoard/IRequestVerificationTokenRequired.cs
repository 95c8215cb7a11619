namespace Evtalix.Services.EasyProjects.Client.Model.MessageBoard
{
    /// <summary>
    /// Marks a model posted to the web pages beside the API: EpRestApi sends the form token
    /// cookie's value as the __RequestVerificationToken header with every non-GET request of it.
    /// </summary>
    public interface IRequestVerificationTokenRequired
    {
    }
}
