/*
 * An attribute carrying one string key, which is set once through the constructor.
 */
using System;

namespace Evtalix.Framework.Settings.Provider
{
	public class KeyAttribute : Attribute
	{
		public KeyAttribute(string key)
		{
			Key = key;
		}

		public string Key { get; private set; }
	}
}
