/*
 * Extends the XAML platform provider with a protected CheckAccess that calls the base type's
 * non-public CheckAccess through reflection and returns its result.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class NonBlockingExecuteOnUI : XamlPlatformProvider, IPlatformProvider

    {
        protected bool CheckAccess()
        {
            // Lookup runs on the base type, so it binds to the base method rather than recursing
            // into this one.
            return (Boolean)typeof(XamlPlatformProvider).InvokeMember("CheckAccess",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, this, null);
        }
    }
}
