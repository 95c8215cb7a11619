/*
 * Base class for Caliburn.Micro and ReactiveUI screens that adds a busy tracker, a Notificator and
 * data-annotation validation through IDataErrorInfo. WPF bindings with validation enabled call the
 * string indexer for each bound property. The indexer reads the property by reflection, runs its
 * attributes through Validator and returns the first error message or an empty string. Error and
 * Notificator raise property-change notifications only when their value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Evtalix.Framework.Infrastructure;
using Caliburn.Micro.ReactiveUI;

namespace Evtalix.Framework.Ui.Helpers
{
    public class ViewModelBase : ReactiveScreen, IDataErrorInfo, IViewModelBase
    {
        /// <summary>
        /// Created for each instance and exposed read-only, so its state lives and dies with the
        /// view model.
        /// </summary>
        private readonly IBusyWatcher _busyWatcher = new BusyWatcher();
        public IBusyWatcher BusyWatcher
        {
            get
            {
                if (this._busyWatcher == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'Evtalix.Framework.Ui.Helpers.IBusyWatcher Evtalix.Framework.Ui.Helpers.ViewModelBase::BusyWatcher()' is null.");
                }
                return this._busyWatcher;
            }
        }

        /// <summary>
        /// Gets a value indicating whether WPF is in design mode.
        /// </summary>
        protected bool IsInDesignMode 
        { 
            get 
            { 
                // A fresh DependencyObject is queried each time because designers override the
                // default of this attached property; at run time it is false.
                return System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()); 
            } 
        }

        public Notificator Notificator
        {
            get
            {
                if (this._Notificator == null)
                {
                    throw new System.InvalidOperationException("[NullGuard] Return value of property 'Evtalix.Framework.Ui.Helpers.Notificator Evtalix.Framework.Ui.Helpers.ViewModelBase::Notificator()' is null.");
                }
                return this._Notificator;
            }
            set
            {
                // Assigning the same instance does nothing and raises no change notification; null
                // is rejected only after that check.
                if (this._Notificator == value)
                {
                    return;
                }
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'Evtalix.Framework.Ui.Helpers.Notificator Evtalix.Framework.Ui.Helpers.ViewModelBase::Notificator()' to null.");
                }
                this._Notificator = value;
                this.NotifyOfPropertyChange("Notificator");
            }
        }

        private Notificator _Notificator;

        private string _error;
        public string Error
        {
            get
            {
                return this._error;
            }
            set
            {
                // The comparison is ordinal and case-sensitive, so changing only the case of the
                // text still counts as a change and notifies.
                if (string.Equals(this._error, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._error = value;
                this.NotifyOfPropertyChange("Error");
            }
        }

        public ViewModelBase()
        {
            // Each view model gets its own Notificator, so commands registered on it report only
            // to this instance's subscribers unless the property is replaced.
            this.Notificator = new Notificator();
        }

        #region Implicit Interfaces Implementation

        public virtual string this[string property]
        {
            get
            {
                // The property argument must name a public property of the runtime type; otherwise
                // GetProperty returns null and the GetValue call below fails.
                var info = GetType().GetProperty(property);
                var results = new List<ValidationResult>();
                var valid = Validator.TryValidateProperty(
                    info.GetValue(this, null),
                    new ValidationContext(this, null, null)
                    { MemberName = property },
                    results);
                if (!valid)
                {
                    // Only the first failing attribute is reported: a value that breaks both
                    // [Required] and [StringLength] shows just whichever result Validator lists
                    // first.
                    ValidationResult validationResult = results.First();
                    if (validationResult.ErrorMessage == null)
                    {
                        throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.String Evtalix.Framework.Ui.Helpers.ViewModelBase::Item(System.String)' is null.");
                    }
                    return validationResult.ErrorMessage;
                }
                else
                {
                    if (string.Empty == null)
                    {
                        throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.String Evtalix.Framework.Ui.Helpers.ViewModelBase::Item(System.String)' is null.");
                    }
                    return string.Empty;
                }
            }
        }

        #endregion
    }
}
