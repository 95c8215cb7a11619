/*
 * View model for a log view. It subscribes to a ReactiveTarget, takes the second item of each
 * emitted tuple as a text line and appends it to LogEntries on the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Ui.Helpers;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    public class OutputViewModel : ViewModelBase
    {
        /// <summary>
        /// Leaves LogEntries unset, so reading it throws until a subclass or caller assigns a
        /// collection.
        /// </summary>
        public OutputViewModel()
        {
        }

        public OutputViewModel(ReactiveTarget reactiveTarget)
        {
            if (reactiveTarget == null)
            {
                throw new System.ArgumentNullException("reactiveTarget", "[NullGuard] reactiveTarget is null.");
            }
            LogEntries = new ObservableCollection<string>();

            reactiveTarget
                .Select(x => x.Item2)
                .ObserveOnDispatcher()
                .Subscribe(s =>
                                {
                                    LogEntries.Add(s);
                                    // Trims the oldest entries after each add until fewer than 100
                                    // remain. Adding the 100th line brings the count to 100 and
                                    // removes index 0, so the list holds at most 99 lines.
                                    while (LogEntries.Count >= 100)
                                    {
                                        LogEntries.RemoveAt(0);
                                    }
                                });
        }

        private ObservableCollection<string> _LogEntries;
        public ObservableCollection<string> LogEntries
        {
            get
            {
                if (this._LogEntries == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.Collections.ObjectModel.ObservableCollection`1<System.String> Evtalix.Framework.Ui.ViewModels.Common.OutputViewModel::LogEntries()' is null.");
                }
                return this._LogEntries;
            }
            set
            {
                if (this._LogEntries == value)
                {
                    return;
                }
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'System.Collections.ObjectModel.ObservableCollection`1<System.String> Evtalix.Framework.Ui.ViewModels.Common.OutputViewModel::LogEntries()' to null.");
                }
                this._LogEntries = value;
                this.NotifyOfPropertyChange("LogEntries");
            }
        }
    }
}
