/*
 * Saves and loads flat string-to-string settings maps, each stored under one string key.
 */
using System.Collections.Generic;

namespace Evtalix.Framework.Settings.Provider
{
        public interface ISettingsStorage
        {
            void Save(string key, Dictionary<string, string> settings);

            Dictionary<string, string> Load(string key);
        }
}
