using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Evtalix.Framework.Extensions;

namespace Evtalix.Framework.Extensions
{
    /// <summary>
    /// Source:   https://github.com/ReactiveUI/ReactiveUI
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Add this disposable to a collection.
        /// </summary>
        /// <param name="disposible">The disposable.</param>
        /// <param name="disposibleList">The disposable list.</param>
        public static void DisposeWith(this IDisposable disposible, IList<IDisposable> disposibleList)
        {
            // Without a list to own it, the disposable is disposed at once rather than left
            // untracked.
            if (disposibleList == null)
            {
                disposible.Dispose();
                return;
            }

            // From here the list holds it. Disposing the entries is up to the list's owner.
            disposibleList.Add(disposible);
        }


    }
}
