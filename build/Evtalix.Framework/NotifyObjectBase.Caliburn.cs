/*
 * Adds an expression overload, so NotifyOfPropertyChange(() => Name) raises the change for "Name"
 * through the string overload.
 */
using Caliburn.Micro;
using System;
using System.Linq.Expressions;

namespace Evtalix.Framework
{
	public partial class NotifyObjectBase
	{
		public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
		{
			NotifyOfPropertyChange(property.GetMemberInfo().Name);
		}
	}
}
