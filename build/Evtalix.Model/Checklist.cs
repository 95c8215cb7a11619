/*
 * A checklist item tied to an issue by IssueId, with a done flag and an ordering Position, and it
 * inherits the author and timestamp fields. Each setter skips equal values and otherwise calls
 * NotifyOfPropertyChange with its own name.
 */
using Evtalix.Model.Base;

namespace Evtalix.Model
{
    public class Checklist : AuditedEntityBase<Checklist>
    {
        int _issueId;
        bool _isDone;
        int _position;

        public int IssueId
        {
            get { return _issueId; }
            set
            {
                if (_issueId == value) return;
                _issueId = value; NotifyOfPropertyChange("IssueId");
            }
        }

        public bool IsDone
        {
            get { return _isDone; }
            set
            {
                if (_isDone == value) return;
                _isDone = value; NotifyOfPropertyChange("IsDone");
            }
        }

        /// <summary>
        /// There is no range check, so negative or duplicate positions are stored as given.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                if (_position == value) return;
                _position = value; NotifyOfPropertyChange("Position");
            }
        }
    }
}
