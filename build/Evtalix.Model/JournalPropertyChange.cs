/*
 * Plain record of one change: type, property name, old and new values, and text.
 */
using System;

namespace Evtalix.Model
{
    public class JournalPropertyChange
    {
        public string Type { get; set; }
        public string PropertyName { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string Text { get; set; }
    }
}
