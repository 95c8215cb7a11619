/*
 * Plain data holder carrying an account's name and email as settable strings.
 */
using Caliburn.Micro;

namespace Evtalix.Framework
{
    public class AccountInfo
    {
        public string Name { get; set; }

        public string Email { get; set; }
    }
}
