/*
 * Base for entities that record an author, a creation time and an update time. Each setter
 * compares with object.Equals and calls NotifyOfPropertyChange with its property name only on a
 * difference, so assigning null over null, or the same DateTime again, does nothing.
 */
using Evtalix.Model.Base;
using System;

namespace Evtalix.Model
{
    public class AuditedEntityBase<T>:EntityBase
    {
        EntityRef<User> _author;
        DateTime? _createAt, _updateAt;

        public EntityRef<User> Author
        {
            get { return _author; }
            set
            {
                if (object.Equals(Author, value)) return;
                _author = value; NotifyOfPropertyChange("Author");
            }
        }

        public DateTime? CreatedAt
        {
            get { return _createAt; }
            set
            {
                if ( object.Equals(CreatedAt,value)) return;
                _createAt = value; NotifyOfPropertyChange("CreatedAt");
            }
        }

        public DateTime? UpdatedAt
        {
            get { return _updateAt; }
            set
            {
                if (object.Equals(UpdatedAt, value)) return;
                _updateAt = value; NotifyOfPropertyChange("UpdatedAt");
            }
        }
    }
}
