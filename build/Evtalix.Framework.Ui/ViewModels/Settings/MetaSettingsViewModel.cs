/*
 * Builds a settings tab for the type T by reflecting over it. Properties that carry
 * SettingsPropertyAttribute become grouped setting models, with dependent properties nested under
 * their parent. Methods that carry SettingsEventAttribute or SettingsTriggerAttribute become event
 * and trigger models. OnModelBind loads T from the settings provider, builds these lists and hooks
 * OnSettingValueChanged onto every setting model. OnSubmitModel writes only the changed values
 * back through UpdateSettings. Events and triggers invoke their reflected method on the loaded
 * Settings instance and publish the returned object on the event aggregator, sometimes only after
 * the user confirms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Evtalix.Framework.Core;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Meta;
using Evtalix.Resrces;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using String = System.String;

namespace Evtalix.Framework.Ui.ViewModels.Settings
{
    public class MetaSettingsViewModel<T> : ViewModelBase, ISettingsTabViewModel where T : new()
    {
        #region Fields and props

        readonly ISettingsProvider _settingsProvider;
        readonly IEventAggregator _eventAggregator;
        readonly IMessageService _messageService;

        /// <summary>
        /// These lists are replaced as a whole by each OnModelBind; the setters swap the reference
        /// and do not edit the existing list.
        /// </summary>
        IList<SettingGroupModel> _groupModels;
        IList<SettingEventModel> _eventModels;
        IList<SettingTriggerModel> _triggerModels;
        T _settings;

        public IList<SettingGroupModel> GroupModels
        {
            get { return _groupModels; }
            set
            {
                if (Equals(GroupModels, value)) return;
                _groupModels = value;
                OnPropertyChanged(() => GroupModels);
            }
        }

        public IList<SettingEventModel> EventModels
        {
            get { return _eventModels; }
            set
            {
                if (Equals(EventModels, value)) return;
                _eventModels = value;
                OnPropertyChanged(() => EventModels);
            }
        }

        public IList<SettingTriggerModel> TriggerModels
        {
            get { return _triggerModels; }
            set
            {
                if (Equals(TriggerModels, value)) return;
                _triggerModels = value;
                OnPropertyChanged(() => TriggerModels);
            }
        }

        public T Settings
        {
            get { return _settings; }
            set
            {
                // Equals uses T's own Equals override if T has one, so an equal but distinct
                // instance raises no notification.
                if (Equals(_settings, value)) return;
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public SettingsTabAttribute TabAttribute { get; }

        public int TabOrder
        {
            // A T without SettingsTabAttribute sorts with order 0, and its DisplayName is left
            // null by the constructor.
            get { return TabAttribute?.Order ?? 0; }
        }

        #endregion
        #region Ctor

        public MetaSettingsViewModel(ISettingsProvider settingsProvider, IEventAggregator eventAggregator, IMessageService messageService)
        {
            _settingsProvider = settingsProvider;
            _eventAggregator = eventAggregator;
            _messageService = messageService;

            TabAttribute = typeof(T).GetCustomAttribute<SettingsTabAttribute>();

            DisplayName = TabAttribute?.DisplayName;
        }

        #endregion
        #region Overrides

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override void OnModelBind()
        {
            base.OnModelBind();

            // Each bind reloads T from the provider, so edits that were never submitted are lost
            // when a rebind happens.
            Settings = _settingsProvider.LoadSettings<T>();

            GroupModels = GetSettingsGroups(Settings).ToBindableList();
            EventModels = GetSettingsEvents(Settings).ToBindableList();
            TriggerModels = GetSettingsTriggers(Settings).ToBindableList();

            // The models are new objects on every bind, so the handlers are attached to the fresh
            // models each time.
            foreach (var settingModel in EnumerateSettings())
            {
                settingModel
                    .IfChanged(x => x.Value)
                    .Do(OnSettingValueChanged);
            }

            // Parent links are set only from top-level settings; GetSettingsGroups builds children
            // one level deep, so children have no children of their own.
            GroupModels.SelectMany(x => x.SettingModels)
                .ForEach(settingModel =>
                {
                    settingModel.Childs?.ForEach(x => x.Parent = settingModel);
                });
        }

        protected override void OnSubmitModel()
        {
            base.OnSubmitModel();

            // Reflection writes only the models with IsChanged into the instance passed to the
            // callback; its other properties are left as they are.
            _settingsProvider.UpdateSettings<T>(set =>
            {
                EnumerateSettings().Where(x => x.IsChanged)
                    .ForEach(m => { m.PropertyInfo.SetValue(set, m.Value); });
            });

            // The setting models' own IsChanged values are not touched here; callers that follow
            // with OnModelBind get fresh models.
            IsChangedSettings = false;
        }

        protected override async Task OnSubmitModelAsync()
        {
            await base.OnSubmitModelAsync();
            await RefreshData();
        }

        void OnSettingValueChanged(SettingModel model)
        {
            // Max over booleans is true when any model is changed, because false sorts before
            // true. The sequence holds at least the edited model, so Max is not called on an empty
            // sequence.
            IsChangedSettings = EnumerateSettings().Max(x => x.IsChanged);

            new[] { model }.Where(x => x.IsChanged)
                .ForEach(x =>
                {
                    // Only the edited setting's triggers run, and only while it is changed.
                    foreach (var triggerModel in TriggerModels.Where(y => y.PropertyName == x.PropertyInfo.Name))
                    {
                        // OnSettingsTrigger may rebind and replace TriggerModels, but this Where
                        // already holds the old list, so the loop finishes over it.
                        OnSettingsTrigger(triggerModel);
                    }
                });

            // Lets bound views re-read ActualEnabled for each child after the parent's value
            // changes.
            model.Childs?.ForEach(x => { x.NotifyOfPropertyChange(() => x.ActualEnabled); });
        }

        #endregion
        #region Static Methods

        /// <summary>
        /// Works only after OnModelBind has set GroupModels. Yields group by group, each top-level
        /// setting followed at once by its children. For example, a group holding P1 (children C1,
        /// C2) and then P2 yields P1, C1, C2, P2.
        /// </summary>
        protected IEnumerable<SettingModel> EnumerateSettings()
        {
            foreach (var groupModel in GroupModels.SelectMany(x => x.SettingModels))
            {
                yield return groupModel;

                if (groupModel.Childs != null)
                {
                    foreach (var child in groupModel.Childs)
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first SettingsPropertyAttribute of each public property, groups the properties
        /// by GroupName and orders the groups by the highest GroupOrder among their members. For
        /// example, A(X, 2), B(Y, 1) and C(X, 0) give group Y first, then X. Top-level models are
        /// the properties with an empty DependsOnProperty, ordered by Order. Children are
        /// properties in the same group whose DependsOnProperty names that parent. A property that
        /// depends on a child, or on a property in another group, appears nowhere. InitialValue and
        /// Value start from the same read.
        /// </summary>
        protected static IEnumerable<SettingGroupModel> GetSettingsGroups(T settings)
        {
            return typeof(T).GetProperties()
                    .Select(propertyInfo => new { propertyInfo, attr = propertyInfo.GetCustomAttributes<SettingsPropertyAttribute>().FirstOrDefault() })
                    .Where(a => a.attr != null).OrderBy(a => a.attr.GroupOrder)
                    .GroupBy(a => a.attr.GroupName, a => new { a.propertyInfo, a.attr })
                    .Select(groups => new { groups, groupOrder = groups.Max(x => x.attr.GroupOrder) }).OrderBy(a => a.groupOrder)
                    .Select(g => new
                    {
                        g,
                        models = g.groups.Where(item => item.attr.DependsOnProperty.IsNullOrEmpty()).OrderBy(item => item.attr.Order)
                            .Select(item => new { g = item, value = item.propertyInfo.GetValue(settings) })
                            .Select(c => new
                            {
                                c,
                                childs = g.groups.Where(inner => inner.attr.DependsOnProperty == c.g.propertyInfo.Name)
                                    .OrderBy(inner => inner.attr.Order)
                                    .Select(inner => new { inner, innervalue = inner.propertyInfo.GetValue(settings) })
                                    .Select(child => new SettingModel { PropertyInfo = child.inner.propertyInfo, Attribute = child.inner.attr, ValuesDictionary = GetValusDic(child.inner.propertyInfo), InitialValue = child.innervalue, Value = child.innervalue })
                            })
                            .Select(c => new SettingModel
                            {
                                PropertyInfo = c.c.g.propertyInfo, Attribute = c.c.g.attr, InitialValue = c.c.value, Value = c.c.value,
                                ValuesDictionary = GetValusDic(c.c.g.propertyInfo),
                                Childs = c.childs.ToBindableList()
                            })
                    })
                    .Where(a => a.g.groups.Any())
                    .Select(a => new SettingGroupModel
                    {
                        DisplayName = a.g.groups.Key, SettingModels = a.models.ToBindableList()
                    });
        }

        protected static IEnumerable<SettingEventModel> GetSettingsEvents(T settings)
        {
            // GetMethods lists public methods, inherited ones included; the events are ordered by
            // their attribute's Order.
            return (typeof(T).GetMethods()
                .Select(methodInfo => new {methodInfo, attr = methodInfo.GetCustomAttributes<SettingsEventAttribute>().FirstOrDefault()})
                .Where(a => a.attr != null)
                .OrderBy(a => a.attr.Order)
                .Select(a => new SettingEventModel
                {
                    DisplayName = a.attr.DisplayName, Description = a.attr.Description,
                    MethodInfo = a.methodInfo, Attribute = a.attr,
                    MustConfirm = a.attr.MustAskConfirm, Confirm = a.attr.Confirm
                }));
        }

        protected static IEnumerable<SettingTriggerModel> GetSettingsTriggers(T settings)
        {
            // Triggers keep whatever order GetMethods returns, and reflection does not guarantee
            // that order.
            return (typeof(T).GetMethods()
                .Select(methodInfo => new { methodInfo, attr = methodInfo.GetCustomAttributes<SettingsTriggerAttribute>().FirstOrDefault() })
                .Where(a => a.attr != null)
                .Select(a => new SettingTriggerModel
                {
                    DisplayName = a.attr.DisplayName, PropertyName = a.attr.PropertyName,
                    MethodInfo = a.methodInfo, Attribute = a.attr,
                    MustConfirm = a.attr.MustAskConfirm, Confirm = a.attr.Confirm
                }));
        }

        static IList<Tuple<Enum, String>> GetValusDic(PropertyInfo propertyInfo)
        {
            // Non-enum properties get null, so only enum settings carry a value list.
            if (!typeof(Enum).IsAssignableFrom(propertyInfo.PropertyType)) return null;

            // Each value's label is its EnumDisplayNameAttribute DisplayName, or else its name.
            // Hidden values are dropped. OrderBy puts values without the attribute (null Order)
            // first, and because the sort is stable they keep GetValues order. For example, {A,
            // B[Order = 1], C[Hidden]} gives A, then B.
            return Enum.GetValues(propertyInfo.PropertyType).OfType<Enum>()
                .Select(enumVal => new
                {
                    enumVal,
                    member = propertyInfo
                        .PropertyType.GetMember(enumVal.ToString())
                        .FirstOrDefault()
                })
                .Select(a => new
                {
                    a,
                    attr = a.member?.GetCustomAttribute<EnumDisplayNameAttribute>()
                })
                .Select(a => new { a, name = a.attr?.DisplayName ?? a.a.enumVal.ToString() })
                .Where(a => a.a.attr == null || !a.a.attr.Hidden)
                .OrderBy(a => a.a.attr?.Order)
                .Select(a => new Tuple<Enum, String>(a.a.a.enumVal, a.name))
                .ToList();
        }

        #endregion
        #region Fields and props

        bool _isChangedSettings;
        public bool IsChangedSettings
        {
            get { return _isChangedSettings; }
            set { if(_isChangedSettings == value) return; _isChangedSettings = value; OnPropertyChanged(() => IsChangedSettings); }
        }

        #endregion
        #region Methods

        public void Reset()
        {
            // Changes only the models' values; nothing is persisted until a submit.
            EnumerateSettings().ForEach(x => x.Value = x.Attribute.DefaultValue);
        }

        public void OnSettingsEvent(SettingEventModel settingEventModel)
        {
            // If the user answers Yes, pending edits are saved and Settings is reloaded before the
            // method runs. If the user answers No, the method runs on the Settings loaded at the
            // last bind, because this class does not copy model edits into Settings.
            if (IsChangedSettings)
            {
                if (_messageService.Show(EpUiResx.SettingsView_QuestionSave, EpUiResx.SettingsView_QuestionSave_Title, MessageButton.YesNo, MessageImage.Information) == MessageResult.Yes)
                {
                    OnSubmitModel();
                    OnModelBind();
                }
            }

            // The method is called with no arguments, and it runs before any confirmation, so its
            // side effects happen whatever the user answers.
            var eventArg = settingEventModel.MethodInfo.Invoke(this.Settings, null);

            if (settingEventModel.MustConfirm)
            {
                if (_messageService.Show(settingEventModel.Confirm, settingEventModel.DisplayName, MessageButton.YesNo, MessageImage.Warning) == MessageResult.Yes)
                {
                    // Unlike triggers, the result is published even when it is null.
                    _eventAggregator.PublishOnBackgroundThread(eventArg);
                }
            }
            else
            {
                _eventAggregator.PublishOnBackgroundThread(eventArg);
            }
        }

        public void OnSettingsTrigger(SettingTriggerModel settingTriggerModel)
        {
            // As with events, the method runs first. With MustConfirm, answering No ends the call
            // with nothing published.
            var eventArg = settingTriggerModel.MethodInfo.Invoke(this.Settings, null);

            if (settingTriggerModel.MustConfirm)
            {
                if (_messageService.Show(settingTriggerModel.Confirm, settingTriggerModel.DisplayName, MessageButton.YesNo, MessageImage.Warning) == MessageResult.Yes)
                {
                    OnSubmitModel();
                    OnModelBind();

                    if (eventArg != null)
                    {
                        _eventAggregator.PublishOnBackgroundThread(eventArg);
                    }
                }
            }
            else
            {
                // Without MustConfirm, OK saves and rebinds; Cancel leaves the edits pending.
                // Either way, a non-null result is then published.
                if (_messageService.Show(EpUiResx.SettingsView_QuestionSave, EpUiResx.SettingsView_QuestionSave_Title, MessageButton.OKCancel, MessageImage.Information) == MessageResult.OK)
                {
                    OnSubmitModel();
                    OnModelBind();
                }

                if(eventArg != null)
                {
                    _eventAggregator.PublishOnBackgroundThread(eventArg);
                }
            }
        }

        #endregion


    }
}
