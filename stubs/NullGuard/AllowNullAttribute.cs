// Stand-in for NullGuard.Fody: AllowNullAttribute, which marks a member, parameter or return value that may be null.
using System;

namespace NullGuard
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class AllowNullAttribute : Attribute
    {
    }
}
