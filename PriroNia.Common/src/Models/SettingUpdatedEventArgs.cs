/*
 * EventArgs carrying a setting name with its old and new values; all three stay publicly settable
 * after construction.
 */
using System;

namespace PriroNia.Common.Models
{
    public class SettingUpdatedEventArgs : EventArgs
    {
        public string Name { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }

        public SettingUpdatedEventArgs(string name, object oldValue, object newValue)
        {
            Name = name;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
