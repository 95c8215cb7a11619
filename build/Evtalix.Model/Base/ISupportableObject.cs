namespace Evtalix.Model.Base
{
    /// <summary>
    /// Represents a base interface for objects which can be not supported in imports or exports.
    /// </summary>
    public interface ISupportableObject
    {
        /// <summary>
        /// Returns the value indicating if this object is supported.
        /// </summary>
        /// <returns>Value indicating if this object is supported.</returns>
        bool IsSupported { get; }
    }
}
