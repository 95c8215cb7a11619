/*
 * Disposes a fixed set of objects together, in the order they were passed to the constructor.
 */
using System;

namespace Evtalix.Framework
{
	public class CompositeDisposable : IDisposable
	{
		private IDisposable[] _objs;

		public CompositeDisposable(params IDisposable[] objs)
		{
			this._objs = objs;
		}

		public void Dispose()
		{
			if (_objs != null)
				foreach (var obj in _objs)
					obj.Dispose();
			// Clearing the array makes any later Dispose call do nothing.
			_objs = null;
		}
	}
}
