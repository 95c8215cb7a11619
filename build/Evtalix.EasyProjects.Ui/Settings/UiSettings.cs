/*
 * Notifying user preferences for the task UI: which rich-text editor to use, plus switches for
 * custom fields, checklists, saving on close and adding the creator as a watcher. Each setter
 * skips equal values and raises a change notification naming its property. The DefaultValue
 * attributes are metadata only; the backing fields start at CLR defaults (false, or the enum's
 * zero value) until something that reads the attributes applies them.
 */
using Evtalix.Framework;
using Evtalix.Framework.Ui.Code;

using System.ComponentModel;

namespace Evtalix.EasyProjects.Ui.Settings
{
    public class UiSettings : NotifyObjectBase
    {
        #region Fields

        private TypeOfRichText _typeOfRichText;
        private bool _showTaskCustomFields;
        private bool _saveAllWhenTaskClosed;
        private bool _automaticallyAddCreatorWatchers;
        private bool _showTaskChecklists;

        #endregion

        #region Properties

        /// <summary>
        /// The declared default is RichTextBox, while the field itself starts at the enum's
        /// zero-valued member.
        /// </summary>
        [DefaultValue(TypeOfRichText.RichTextBox)]
        public TypeOfRichText TypeOfRichText
        {
            get => _typeOfRichText; 
            set
            {
                if (_typeOfRichText == value)
                    return;

                _typeOfRichText = value;
                NotifyOfPropertyChange(nameof(TypeOfRichText));
            }
        }

        /// <summary>
        /// Declared default is true, but the bool field starts false unless a loader applies the
        /// attribute.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowTaskCustomFields
        {
            get => _showTaskCustomFields; 
            set
            {
                if (_showTaskCustomFields == value)
                    return;

                _showTaskCustomFields = value;
                NotifyOfPropertyChange(nameof(ShowTaskCustomFields));
            }
        }

        [DefaultValue(false)]
        public bool SaveAllWhenTaskClosed
        {
            get => _saveAllWhenTaskClosed; 
            set
            {
                if (_saveAllWhenTaskClosed == value)
                    return;
                
                _saveAllWhenTaskClosed = value;
                NotifyOfPropertyChange(nameof(SaveAllWhenTaskClosed));
            }
        }

        /// <summary>
        /// Backed by _automaticallyAddCreatorWatchers; the property name, not the field name, is
        /// what change notifications and bindings use.
        /// </summary>
        [DefaultValue(true)]
        public bool AddCreatorIntoWachers
        {
            get => _automaticallyAddCreatorWatchers;
            set
            {
                if (_automaticallyAddCreatorWatchers == value)
                    return;

                _automaticallyAddCreatorWatchers = value;
                NotifyOfPropertyChange(nameof(AddCreatorIntoWachers));
            }
        }

        [DefaultValue(false)]
        public bool ShowTaskChecklists
        {
            get => _showTaskChecklists;
            set
            {
                if (_showTaskChecklists == value)
                    return;

                _showTaskChecklists = value;
                NotifyOfPropertyChange(nameof(ShowTaskChecklists));
            }
        }

        #endregion
    }
}
