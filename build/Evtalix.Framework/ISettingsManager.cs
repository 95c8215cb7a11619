using System;

namespace Evtalix.Framework
{
    /// <summary>
    /// Loads and saves the connection settings, and tells when they were saved.
    /// </summary>
    public interface ISettingsManager
    {
        IClientSettings LoadSettings();

        void SaveSettings(IClientSettings settings);

        IObservable<IClientSettings> Updated { get; }
    }
}
