/*
 * Declares an entry point that does nothing and returns at once.
 */
using System;


namespace Evtalix.Framework
{
	public static class EntryPoint
	{
		/// <summary>
		/// Marks the main thread as a single-threaded apartment, which COM-based UI code needs.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
		}
	}
}
