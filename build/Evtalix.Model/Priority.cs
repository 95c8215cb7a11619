using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A task or project priority of the service.
    /// </summary>
    public class Priority : EntityBase
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int PriorityId
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        private int _priorityOrder;
        private int _internalPriorityId;
        private bool _isDefault;

        /// <summary>
        /// Position in the list of priorities, as the service sorts them.
        /// </summary>
        public int PriorityOrder
        {
            get => _priorityOrder;
            set { if (_priorityOrder == value) return; _priorityOrder = value; NotifyOfPropertyChange(nameof(PriorityOrder)); }
        }

        /// <summary>
        /// The service's internal id of the priority (see PriorityInternalID); 0 for none.
        /// </summary>
        public int InternalPriorityId
        {
            get => _internalPriorityId;
            set { if (_internalPriorityId == value) return; _internalPriorityId = value; NotifyOfPropertyChange(nameof(InternalPriorityId)); }
        }

        public bool IsDefault
        {
            get => _isDefault;
            set { if (_isDefault == value) return; _isDefault = value; NotifyOfPropertyChange(nameof(IsDefault)); }
        }
    }
}
