/*
 * Holds a single time-tracking switch as a change-notifying object. The setter skips equal values
 * and otherwise raises a notification for IsEnabled, which is serialized under the JSON name
 * IsEnabled.
 */
namespace Evtalix.Framework.Settings
{
    using Newtonsoft.Json;

    // Time tracking option settings
    public class TimeTrackingSettings : NotifyObjectBase
    {
        private bool _isEnabled;
        [JsonProperty("IsEnabled")]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }
    }
}
