/*
 * Marker attribute with no members or parameters; it carries no data.
 */
using System;

namespace Evtalix.Framework.Infrastructure
{
    public class TimeAttribute : Attribute
    {
        public TimeAttribute()
        {
        }
    }
}
