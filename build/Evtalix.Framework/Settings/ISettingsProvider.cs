/*
 * Loads, saves, updates and resets settings objects by type. The compiler fills in the calling
 * member's name unless one is passed, and each T needs a parameterless constructor.
 */
using System;
using System.Runtime.CompilerServices;

namespace Evtalix.Framework.Settings
{
    public interface ISettingsProvider
    {
        T LoadSettings<T>([CallerMemberName]string caller = null) where T : new();
        void SaveSettings<T>(T settings, [CallerMemberName]string caller = null) where T : new();
        void UpdateSettings<T>(Action<T> updater, [CallerMemberName]string caller = null) where T : new();
        void Reset<T>([CallerMemberName]string caller = null) where T : new();
    }
}
