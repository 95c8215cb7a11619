using Evtalix.Model.Base;

namespace Evtalix.Model
{
    /// <summary>
    /// A portfolio: the group a project belongs to.
    /// </summary>
    public class Portfolio : EntityBase
    {
        /// <summary>
        /// The numeric form of Id, as the older services set it.
        /// </summary>
        public int PortfolioId
        {
            get => Id.ToIdNullable() ?? 0;
            set => Id = value.ToIdString();
        }

        private string _description;
        private string _managers;
        private string _members;

        public string Description
        {
            get => _description;
            set { if (_description == value) return; _description = value; NotifyOfPropertyChange(nameof(Description)); }
        }

        /// <summary>
        /// Managers of the portfolio, as the service lists them.
        /// </summary>
        public string Managers
        {
            get => _managers;
            set { if (_managers == value) return; _managers = value; NotifyOfPropertyChange(nameof(Managers)); }
        }

        /// <summary>
        /// Members of the portfolio, as the service lists them.
        /// </summary>
        public string Members
        {
            get => _members;
            set { if (_members == value) return; _members = value; NotifyOfPropertyChange(nameof(Members)); }
        }
    }
}
