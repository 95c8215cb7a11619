namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Level of a notice as its templates tell them apart; Warning is Warn under the other name
    /// its callers use.
    /// </summary>
    public enum NotifyLevel
    {
        NotImplemetedYet,
        Error,
        Warn,
        Warning = Warn
    }
}
