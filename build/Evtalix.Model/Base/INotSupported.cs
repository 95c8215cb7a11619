namespace Evtalix.Model.Base
{
    /// <summary>
    /// Marks a value that the current service does not carry in imports or exports.
    /// </summary>
    public interface INotSupported
    {
    }
}
