/*
 * Marks adapters that carry a settable last modification timestamp.
 */
using System;

namespace Evtalix.Model.Adapters
{
	public interface IAdapterHasLastModificationDate
	{
		DateTime LastModificationDate { get; set; }
	}
}
