using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    /// <summary>
    /// The operations on the entities that belong to one parent (the attachments of a task, the
    /// tasks of a project, the time logs of a task). Each is a delegate the connection sets and is
    /// null until then; changing one notifies bound views.
    /// </summary>
    /// <typeparam name="TEntity">The type of the sub-entities.</typeparam>
    /// <typeparam name="TParent">The type of the parent.</typeparam>
    public class SubEntityData<TEntity, TParent> : NotifyObjectBase
    {
        Func<Task<IList<TEntity>>> _all;
        Func<TEntity, System.Threading.Tasks.Task> _insert;
        Func<string, List<TEntity>, System.Threading.Tasks.Task> _insertChilds;
        Func<TEntity, System.Threading.Tasks.Task> _delete;

        public SubEntityData(TParent parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// The parent given at construction.
        /// </summary>
        public TParent Parent { get; }

        public Func<Task<IList<TEntity>>> All
        {
            get => _all;
            set
            {
                if (Equals(All, value)) return;
                _all = value;
                NotifyOfPropertyChange(nameof(All));
            }
        }

        public Func<TEntity, System.Threading.Tasks.Task> Insert
        {
            get => _insert;
            set
            {
                if (Equals(Insert, value)) return;
                _insert = value;
                NotifyOfPropertyChange(nameof(Insert));
            }
        }

        /// <summary>
        /// Inserts sub-entities under the parent whose id is given, for use right after the parent
        /// itself was created.
        /// </summary>
        public Func<string, List<TEntity>, System.Threading.Tasks.Task> InsertChilds
        {
            get => _insertChilds;
            set
            {
                if (Equals(InsertChilds, value)) return;
                _insertChilds = value;
                NotifyOfPropertyChange(nameof(InsertChilds));
            }
        }

        public Func<TEntity, System.Threading.Tasks.Task> Delete
        {
            get => _delete;
            set
            {
                if (Equals(Delete, value)) return;
                _delete = value;
                NotifyOfPropertyChange(nameof(Delete));
            }
        }
    }
}
