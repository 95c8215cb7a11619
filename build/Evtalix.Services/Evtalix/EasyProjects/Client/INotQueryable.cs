namespace Evtalix.EasyProjects.Client
{
    /// <summary>
    /// Marks a type that is read or written one at a time and never listed through a query
    /// (the stream entities).
    /// </summary>
    public interface INotQueryable
    {
    }

    /// <summary>
    /// Marks a resource that returns all its items at once: EpRestApi.ExecutePaged reads it in
    /// one request, without $top and $skip.
    /// </summary>
    public interface INotQueryablePaging
    {
    }

    /// <summary>
    /// A type whose request path EpResourceNameConvention.GetResourceNameForId builds from the id
    /// itself, so EpRestApi does not append "/id".
    /// </summary>
    public interface ICustomGetId
    {
    }
}
