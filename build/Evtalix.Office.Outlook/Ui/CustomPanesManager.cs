/*
 * Creates and drives the linked task pane for an Outlook explorer and stores whether it is shown
 * in PanesSettings. Attach records the explorer and marks the app as initialized, creating the
 * pane at once only when ShowLinkedTaskPane is set; after that, the first selection change creates
 * it even if the setting is off. Open forces the setting on, creates the pane if needed and feeds
 * it the active selection; Close turns the setting off, clears the pane's items and hides it but
 * keeps the instance. The pane is created only through InitPane, and settings-change messages make
 * it reload its settings.
 */
using Evtalix.Office.Common;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Settings;
using Evtalix.Framework;
using NLog;
using Evtalix.Framework.Licensing;
using Caliburn.Micro;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class CustomPanesManager : IExplorerAttached, System.IDisposable, IHandle<SettingChanged<PanesSettings>>
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ISettingsProvider<PanesSettings> _panesSettings;
        /// <summary>
        /// Set by Attach; before then SelectionChanged never creates a pane, since no explorer has
        /// been recorded for it.
        /// </summary>
        private bool appInitialized;
        /// <summary>
        /// Re-entry guard: true only while the CustomPane constructor runs, so a nested InitPane
        /// call during construction returns instead of building a second pane.
        /// </summary>
        private bool initializing;

        public CustomPanesManager(OlApplicationWrapper applicationWrapper, ISettingsProvider<PanesSettings> panesSettings)
        {
            _applicationWrapper = applicationWrapper;
            _panesSettings = panesSettings;
        }

        public CustomPane Pane { get; private set; }


        public void Open()
        {
            _logger.TraceCall();
            var settings = _panesSettings.Get();
            // Writes the setting only when it is off, avoiding a redundant update.
            if (!settings.ShowLinkedTaskPane)
            {
                _panesSettings.UpdateSettings((x) =>  x.ShowLinkedTaskPane = true);
            }

            if (Pane == null)
            {
                this.InitPane();
            }

            Pane.Open();
            // A null active selection hands the pane null items.
            Pane.SelectItems(_applicationWrapper.GetActiveExplorerSelection()?.Items, true);
        }

        public void Close()
        {
            _logger.TraceCall();

            // With no pane there is nothing to hide, so the stored setting is left unchanged as
            // well.
            if (Pane == null) return;

            _panesSettings.UpdateSettings((x) => x.ShowLinkedTaskPane = false);
            // Items are cleared before the pane is hidden.
            Pane?.SelectItems(new object[] { }, false);
            Pane.IsVisible = false;
        }


        public void Attach(ExplorerWrapper explorer)
        {
            _logger.TraceCall();
            _explorer = explorer;

            appInitialized = true;
            var settings = _panesSettings.Get();
            if (settings.ShowLinkedTaskPane)
            {
                this.InitPane();
            }
        }


        public void SelectionChanged(SelectionWrapper selection)
        {

            if (appInitialized && Pane == null)
            {
                this.InitPane();
            }

            // Selection is pushed to the pane in the background; any exception is handled as
            // non-critical under the name "SelectionChanged".
            _logger.DoAndHandleAsNonCriticalExceptionInBackground(() =>
            {
                Pane?.SelectItems(selection.Items, false);
            }, "SelectionChanged", false);
        }

        private void InitPane()
        {
            if (Pane != null || initializing) return;

            _logger.TraceCall();
            initializing = true;
            try
            {
                // Second check inside the guarded block, after the flag has been raised.
                if (Pane != null) return;

                // The pane gets an empty title when the product supplies none.
                var title = ProductInfo.Current.CustomPane_LinkedTask_Name ?? "";
                Pane = new CustomPane(_applicationWrapper, _explorer, title, _panesSettings);
            }
            finally
            {
                initializing = false;
            }
        }


        public void Dispose()
        {
            _logger.TraceCall();
            // Pushes an empty selection through the normal path so the pane drops its items before
            // it is disposed.
            this.SelectionChanged(new SelectionWrapper());

            Pane?.Dispose();
            _explorer = null;
            Pane = null;
        }

        public void Handle(SettingChanged<PanesSettings> message)
        {
            Pane?.ReloadSettings();
        }
    }
}
