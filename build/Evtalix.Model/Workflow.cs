/*
 * Workflow entity with change-notifying properties: each setter returns early on an equal value,
 * so only real changes raise NotifyOfPropertyChange.
 */
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    public class Workflow : EntityBase
    {
        private int _workflowId;
        private string _name;
        private bool _isDefault;

        /// <summary>
        /// Kept in its own field, separate from the inherited Id.
        /// </summary>
        public int WorkflowId {
            get => _workflowId;
            set {
                if (_workflowId == value) {
                    return;
                }

                _workflowId = value;
                this.NotifyOfPropertyChange(nameof(WorkflowId));
            }
        }

        /// <summary>
        /// Replaces the base Name with a local field; the ordinal check is case-sensitive, so a
        /// letter-case change still notifies.
        /// </summary>
        public override string Name {
            get => _name;
            set {
                if (string.Equals(_name, value, System.StringComparison.Ordinal)) {
                    return;
                }

                _name = value;
                this.NotifyOfPropertyChange(nameof(Name));
            }
        }

        public bool IsDefault {
            get => _isDefault;
            set {
                if (_isDefault == value) {
                    return;
                }

                _isDefault = value;
                this.NotifyOfPropertyChange(nameof(IsDefault));
            }
        }
    }
}
