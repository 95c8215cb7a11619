namespace Evtalix.Services
{
    /// <summary>
    /// The services a connection can talk to; the Redmine values are its distributions.
    /// </summary>
    public enum ServiceProviders
    {
        EasyProjects,
        PlanoRedmine,
        EasyRedmine,
        ChiliRedmine,
        RedmineUp
    }
}
