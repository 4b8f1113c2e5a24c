/*
 * Carries the user that SetUserAsync assigned when it raises the UserChanged event.
 */
using System;

namespace Elravan.Couchbase
{
    public class UserChangedEventArgs : EventArgs
    {
        internal UserChangedEventArgs(Elravan.Couchbase.User.User user)
        {
            User = user;
        }

        public Elravan.Couchbase.User.User User { get; }
    }
}
