/*
 * Adds nothing to ResourceDictionary, so it behaves as a plain one.
 */
using System.Windows;

namespace Evtalix.Framework.Ui
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        public SharedResourceDictionary() : base()
        {
        }
    }
}
