namespace Redmine.Net.Api
{
    /// <summary>
    /// Lower-case names, so ToString gives "xml" or "json" directly.
    /// </summary>
    public enum MimeFormat
    {
        xml,
        json
    }
}
