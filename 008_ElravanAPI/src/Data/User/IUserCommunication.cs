/*
 * A message shown to a user: PresentedOn is always set, while ClearedOn may be null.
 */
using System;

namespace Elravan.API.Data.User
{
    public interface IUserCommunication
    {
        Guid MessageId { get; set; }

        DateTimeOffset PresentedOn { get; set; }

        DateTimeOffset? ClearedOn { get; set; }
    }
}
