namespace Evtalix.Model.Enums
{
    /// <summary>
    ///  Internal Portfolio Status Id
    /// </summary>
    public enum PortfolioStatusInternalID
    {
        /// <summary>
        /// Default/initial status definition.
        /// </summary>
        Default,
    }
}
