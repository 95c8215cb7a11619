/*
 * Description format choices; NotHtml is zero and Any is six.
 */
namespace Evtalix.Services
{
    public enum DesctiptionFormat
    {
        NotHtml,
        DefaultHtml,
        ForceHtml,
        ForceTextile,
        ForceMarkDown,
        ForceText,
        Any
    }
}
