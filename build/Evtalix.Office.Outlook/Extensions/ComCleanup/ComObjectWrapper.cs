/*
 * Holds one COM reference and calls the ReleaseComObject extension on it in Dispose, so a using
 * block bounds its lifetime.
 */
using System;

namespace Evtalix.Office.Outlook.Extensions.ComCleanup
{
    public class ComObjectWrapper<T> : IDisposable where T : class
    {
        public T Resource { get; private set; }

        public ComObjectWrapper(T resource)
        {
            this.Resource = resource;
        }

        public void Dispose()
        {
            this.Resource.ReleaseComObject();
        }
    }
}
