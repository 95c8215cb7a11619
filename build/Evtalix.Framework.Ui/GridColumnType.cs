namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Cell template of a grid column (GridColumnTemplateSelector picks the template by it).
    /// </summary>
    public enum GridColumnType
    {
        Default,
        Image,
        Avatar,
        Progress,
        Percent,
        FileSize,
        IsDone,
        SwitchTemplate
    }

    /// <summary>
    /// Sort order of a grid column.
    /// </summary>
    public enum SortOrder
    {
        None,
        Ascending
    }

    /// <summary>
    /// How a grid column sorts its values.
    /// </summary>
    public enum SortMode
    {
        Default
    }

    /// <summary>
    /// How a grouped grid column groups its values.
    /// </summary>
    public enum GroupInterval
    {
        Default
    }
}
