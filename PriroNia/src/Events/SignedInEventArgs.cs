/*
 * Event data carrying the signed-in User, set once in the constructor.
 */
using PriroNia.Common.Models;
using System;

namespace PriroNia.Events
{
    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(User user)
        {
            User = user;
        }

        public User User { get; }
    }
}
