/*
 * Bundles one owner's message operations (fetch all, post, remove) as swappable asynchronous
 * delegates that announce replacement through NotifyOfPropertyChange. A task that yields the
 * project members is held alongside them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.Model
{
    public class MessagesData : NotifyObjectBase
    {
        Func<Task<IList<Message>>> _all;
        Func<Message, System.Threading.Tasks.Task> _post;
        Func<Message, System.Threading.Tasks.Task> _remove;

        /// <summary>
        /// Who may read and post the messages: the members of the owner's project.
        /// </summary>
        public Task<IList<ProjectMember>> Users { get; set; }

        /// <summary>
        /// Users is a plain auto-property that holds one Task, whose result every awaiter shares,
        /// and it raises no notification. The delegate properties from here on are invoked on
        /// demand and notify when they are replaced by a different value.
        /// </summary>
        public Func<Task<IList<Message>>> All
        {
            get => _all;
            set
            {
                if (Equals(All, value)) return;
                _all = value;
                NotifyOfPropertyChange(nameof(All));
            }
        }

        public Func<Message, System.Threading.Tasks.Task> Post
        {
            get => _post;
            set
            {
                if (Equals(Post, value)) return;
                _post = value;
                NotifyOfPropertyChange(nameof(Post));
            }
        }

        public Func<Message, System.Threading.Tasks.Task> Remove
        {
            get => _remove;
            set
            {
                if (Equals(Remove, value)) return;
                _remove = value;
                NotifyOfPropertyChange(nameof(Remove));
            }
        }
    }
}
