/*
 * Serializable priority enum whose only member, Default, equals zero.
 */
using System;

namespace Evtalix.Model.Enums
{
    [Serializable]
    // ReSharper disable InconsistentNaming
    public enum PriorityInternalID
    {
        Default = 0
    }
}
