/*
 * Declares an empty, sealed marker attribute that is visible only inside this assembly.
 */
namespace PropertyChanged
{
    using System;

    internal sealed class DoNotNotifyAttribute : Attribute
    {
        public DoNotNotifyAttribute()
            : base()
        { }
    }
}
