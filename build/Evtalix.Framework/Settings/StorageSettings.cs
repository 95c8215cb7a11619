/*
 * Declares the storage settings tab through metadata attributes: one checkbox property and one
 * reset action, each with resource keys, grouping and order. UseIndependentStore keeps a flag
 * behind a change-notifying setter that skips equal values. GetResetDataDataStoreEvent builds a
 * ResetDataStoreEvent whose Value is this settings object. Its attributes mark it as an action
 * that asks for confirmation and tie it to UseIndependentStore as a trigger.
 */
using Evtalix.Framework.Settings.Events;
using Evtalix.Framework.Settings.Meta;
using Newtonsoft.Json;

namespace Evtalix.Framework.Settings
{
    // Storage settings
    [SettingsTab(DisplayNameResourceKey = "StorageSettings_Tab_DisplayName", Order = 600)]
    public class StorageSettings : NotifyObjectBase
    {
        /// <summary>
        /// One constant names the group, so the group attribute values all refer to the same key.
        /// </summary>
        private const string StorageGroupName = "DataFile";

        private bool _useIndependentDExe;
        [SettingsProperty(
             GroupName = StorageGroupName,
             GroupNameResourceKey = "StorageSettings_StorageGroupName",
             GroupOrder = 9,
             DisplayNameResourceKey = "StorageSettings_UseIndependentStore_DisplayName",
             DefaultValue = true,
             DataType = SettingModelDataType.Checkbox,
             DescriptionResourceKey = "StorageSettings_UseIndependentStore_Description" )]
        [JsonProperty("UseIndependentStore")]
        public bool UseIndependentStore
        {
            get { return _useIndependentDExe; }
            set
            {
                if (_useIndependentDExe == value)
                    return;
                _useIndependentDExe = value;
                NotifyOfPropertyChange(nameof(UseIndependentStore));
            }
        }


        [SettingsEvent(
                   MustAskConfirm = true,
                   ConfirmResourceKey = "StorageSettings_ResetDataStoreEvent_Confirm",
                   DisplayNameResourceKey = "StorageSettings_ResetDataStoreEvent_DisplayName",
                   DescriptionResourceKey = "StorageSettings_ResetDataStoreEvent_Description")]
        [SettingsTrigger(PropertyName = nameof(UseIndependentStore),
                   MustAskConfirm = true,
                   DisplayNameResourceKey = "StorageSettings_UseIndependentStore_DisplayName",
                   ConfirmResourceKey = "StorageSettings_ResetDataStoreEvent_Confirm")]
        public ResetDataStoreEvent GetResetDataDataStoreEvent()
        {
            // Each call creates a new event, and Value points at this instance rather than a copy,
            // so handlers see its current state.
            return new ResetDataStoreEvent
            {
                Value = this
            };
        }
    }
}
