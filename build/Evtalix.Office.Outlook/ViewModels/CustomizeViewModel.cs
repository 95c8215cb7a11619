/*
 * A settings tab that edits UI display options and the application language. Binding calls
 * LoadSettings, which copies stored UiSettings and CommonSettings into the bindable properties and
 * clears IsChangedSettings. A watcher then marks the tab dirty when a UI option changes.
 * Submitting writes the current values into freshly loaded UiSettings, saves them and reloads.
 * Reset calls the provider's Reset for UiSettings and reloads. A language change takes its own
 * path: once the user confirms, it saves the localization, publishes events and closes the parent.
 */
using System;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Code;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Properties;
using Caliburn.Micro;
using Caliburn.Micro.Extras;

namespace Evtalix.Office.Outlook.ViewModels
{
  public class CustomizeViewModel : ViewModelBase, ISettingsTabViewModel
  {
    private readonly ISettingsProvider _settingsProvider;
    private readonly IMessageService _messageService;
    private readonly IWindowManager _windowManager;
    private readonly IEventAggregator _eventAggregator;

    private bool _isChangedSettings;
    private TypeOfRichText _typeOfRichText;
    private bool _showTaskCustomFields;
    private bool _showTaskChecklists;
    private bool _showTaskMessages;
    private bool _saveAllWhenTaskClosed;
    private bool _addCreatorIntoWachers;
    private string _language;

    public override string DisplayName
    {
      get { return OlResx.SettingsView_CustomizeViewModel_DisplayName; }
    }

    /// <summary>
    /// Вкладка идущая после основных.
    /// </summary>
    public int TabOrder
    {
      get { return 110; }
    }

    protected CustomizeViewModel() { }


    public CustomizeViewModel(
      ISettingsProvider settingsProvider,
      IMessageService messageService,
      IWindowManager windowManager,
      IEventAggregator eventAggregator)
    {
      _settingsProvider = settingsProvider;
      _messageService = messageService;
      _windowManager = windowManager;
      _eventAggregator = eventAggregator;
    }

    public bool IsChangedSettings
    {
      get { return _isChangedSettings; }
      // Only this class sets the flag, so the view can read whether there are unsaved edits but
      // cannot clear it.
      private set
      {
        // The equality guard stops repeated assignments of the same value from raising change
        // notifications and setting off the watchers.
        if (_isChangedSettings == value)
        {
          return;
        }

        _isChangedSettings = value;
        OnPropertyChanged(() => IsChangedSettings);
      }
    }

    public TypeOfRichText TypeOfRichText
    {
      get { return _typeOfRichText; }
      set
      {
        if (_typeOfRichText == value)
        {
          return;
        }

        _typeOfRichText = value;
        OnPropertyChanged(() => TypeOfRichText);
      }
    }

    public bool ShowTaskCustomFields
    {
      get { return _showTaskCustomFields; }
      set
      {
        if (_showTaskCustomFields == value)
        {
          return;
        }

        _showTaskCustomFields = value;
        OnPropertyChanged(() => ShowTaskCustomFields);
      }
    }

    public bool ShowTaskChecklists
    {
      get { return _showTaskChecklists; }
      set
      {
        if (_showTaskChecklists == value)
        {
          return;
        }

        _showTaskChecklists = value;
        OnPropertyChanged(() => ShowTaskChecklists);
      }
    }

    public bool ShowTaskMessages
    {
      get { return _showTaskMessages; }
      set
      {
        if (_showTaskMessages == value)
        {
          return;
        }

        _showTaskMessages = value;
        OnPropertyChanged(() => ShowTaskMessages);
      }
    }

    public bool SaveAllWhenTaskClosed
    {
      get { return _saveAllWhenTaskClosed; }
      set
      {
        if (_saveAllWhenTaskClosed == value)
        {
          return;
        }

        _saveAllWhenTaskClosed = value;
        OnPropertyChanged(() => SaveAllWhenTaskClosed);
      }
    }

    public bool AddCreatorIntoWachers
    {
      get { return _addCreatorIntoWachers; }
      set
      {
        if (_addCreatorIntoWachers == value)
        {
          return;
        }

        _addCreatorIntoWachers = value;
        OnPropertyChanged(() => AddCreatorIntoWachers);
      }
    }

    public string Language
    {
      get { return _language; }
      set
      {
        // The comparison is ordinal, so values that differ only in case count as a change and open
        // the language prompt.
        if (String.Equals(_language, value, StringComparison.Ordinal))
        {
          return;
        }

        _language = value;
        OnPropertyChanged(() => Language);
      }
    }

    public void Reset()
    {
      // Reloading after the reset pushes the provider's UiSettings values back into the properties
      // and clears the dirty flag.
      _settingsProvider.Reset<UiSettings>();
      LoadSettings();
    }

    protected override void OnSubmitModel()
    {
      // Reloading after saving makes the properties match what the provider stored and sets
      // IsChangedSettings back to false.
      _settingsProvider.SaveSettings(CollectSettings());
      LoadSettings();
    }

    protected UiSettings CollectSettings()
    {
      // The stored object is loaded first and only the edited fields are overwritten, so other
      // UiSettings values keep their stored state.
      var settings = _settingsProvider.LoadSettings<UiSettings>();
      settings.TypeOfRichText = TypeOfRichText;
      settings.ShowTaskCustomFields = ShowTaskCustomFields;
      settings.ShowTaskChecklists = ShowTaskChecklists;
      settings.SaveAllWhenTaskClosed = SaveAllWhenTaskClosed;
      settings.AddCreatorIntoWachers = AddCreatorIntoWachers;
      return settings;
    }

    protected override void OnModelBind()
    {
      // Settings are loaded before the watchers below are registered, so the first fill does not
      // mark the tab dirty or open the language prompt.
      LoadSettings();

      this.IfChanged(p => p.TypeOfRichText)
        .Or(p => ShowTaskCustomFields)
        .Or(p => ShowTaskMessages)
        .Or(p => ShowTaskChecklists)
        .Or(p => SaveAllWhenTaskClosed)
        .Or(p => AddCreatorIntoWachers)
        .Do(() =>
          {
            IsChangedSettings = true;
          }).DisposeWith(Handlers);

      // This watcher fires after each accepted change of Language. If the user answers No or
      // Cancel, nothing is saved and the view model keeps the new value.
      this.IfChanged(x => Language).Do((x) =>
      {
        if (_messageService.Show(OlResx.ConfirmationBoxViewModel_ResetLanguage, "", MessageButton.YesNoCancel, MessageImage.Warning) == MessageResult.Yes)
        {
          var settings = _settingsProvider.LoadSettings<CommonSettings>();
          settings.Localization = Language;
          _settingsProvider.SaveSettings(settings);

          // PublishOnCurrentThread runs the localizing handlers on the calling thread before the
          // store reset request is queued to the UI thread.
          _eventAggregator.PublishOnCurrentThread(new AppLocalizing());
          _eventAggregator.BeginPublishOnUIThread(new ResetStoreRequest());

          // With no parent, the null-conditional call does nothing and the tab stays open.
          Parent?.TryClose();
        }
      }).DisposeWith(Handlers);
    }

    /// <summary>
    /// Each assignment below can raise change notifications that mark the tab dirty, so the flag is
    /// cleared last. Language only triggers the prompt when the stored localization differs from
    /// the current value.
    /// </summary>
    private void LoadSettings()
    {
      var uiSettings = _settingsProvider.LoadSettings<UiSettings>();

      TypeOfRichText = uiSettings.TypeOfRichText;
      ShowTaskCustomFields = uiSettings.ShowTaskCustomFields;
      ShowTaskChecklists = uiSettings.ShowTaskChecklists;
      SaveAllWhenTaskClosed = uiSettings.SaveAllWhenTaskClosed;
      AddCreatorIntoWachers = uiSettings.AddCreatorIntoWachers;

      var commonSettings = _settingsProvider.LoadSettings<CommonSettings>();

      Language = commonSettings.Localization;
      // This must come after the assignments above, or the watcher would leave the tab marked as
      // changed after every load.
      IsChangedSettings = false;
    }
  }
}
