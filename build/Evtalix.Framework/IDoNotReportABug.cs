namespace Evtalix.Framework
{
    /// <summary>
    /// Marks an exception of an expected condition: it is shown to the user but not reported as a
    /// bug or tracked as a crash.
    /// </summary>
    public interface IDoNotReportABug
    {
    }
}
