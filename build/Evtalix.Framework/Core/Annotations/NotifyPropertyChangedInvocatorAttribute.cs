using System;

namespace Evtalix.Framework.Core.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named by its argument; read by
    /// code analysis only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
