using System;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// What the CRM screens read from the service. Each member is a delegate the connection sets
    /// and is null until then.
    /// </summary>
    public class CrmData : NotifyObjectBase
    {
        Func<int, Task<CrmCase>> _get;

        /// <summary>
        /// Loads the CRM case whose id is given.
        /// </summary>
        public Func<int, Task<CrmCase>> Get
        {
            get => _get;
            set
            {
                if (Equals(Get, value)) return;
                _get = value;
                NotifyOfPropertyChange(nameof(Get));
            }
        }
    }
}
