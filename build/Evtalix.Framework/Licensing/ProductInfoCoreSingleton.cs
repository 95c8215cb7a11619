/*
 * Keeps one static, process-wide IProductInfo that must be set before it is read.
 */
using System;

namespace Evtalix.Framework.Licensing
{
	public class ProductInfoCoreSingleton
	{
		static IProductInfo _current;
		public static IProductInfo Current
		{
			get
			{
				// Reading while unset, or after null was assigned, throws.
				if (_current == null) { throw new InvalidOperationException(); }
				return _current;
			}
			set
			{
				_current = value;
			}
		}
	}
}
