/*
 * A marker attribute, allowed only on properties, with no members.
 */
using System;

namespace Evtalix.Framework.Settings.Provider
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ProtectedStringAttribute : Attribute
	{
	}
}
