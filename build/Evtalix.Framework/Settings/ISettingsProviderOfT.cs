/*
 * Gives read and update access to a single settings type, with the caller's name filled in
 * automatically.
 */
using System;
using System.Runtime.CompilerServices;

namespace Evtalix.Framework.Settings
{
    public interface ISettingsProvider<out T> where T : new()
    {
        T Get([CallerMemberName]string caller = null);

        void UpdateSettings(Action<T> updater, [CallerMemberName]string caller = null);
    }
}
