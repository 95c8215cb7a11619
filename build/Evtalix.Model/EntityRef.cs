/*
 * A lightweight reference to an entity that holds only an Id and a display Name, marked for SQLite
 * with Id as the primary key and Name indexed. The generic form adds no members; it only ties the
 * reference to an EntityBase type.
 */
using Evtalix.Framework;
using Evtalix.Model.Base;
using SQLite;
using System;

namespace Evtalix.Model
{
    #region Entity base

    public class EntityRef:NotifyObjectBase
    {
        string _id;
        string _name;

        [PrimaryKey]
        public virtual string Id
        {
            get { return _id; }
            set
            {
                if (string.Equals(_id, value, StringComparison.Ordinal)) return;
                _id = value; NotifyOfPropertyChange("Id");
            }
        }

        [Indexed]
        public virtual string Name
        {
            get { return _name; }
            set
            {
                if ( string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value; NotifyOfPropertyChange("Name");
            }
        }
    }

    
    #endregion

    #region Entity reference

    public class EntityRef<T>:EntityRef where T:EntityBase
    {
    }

    #endregion

}
