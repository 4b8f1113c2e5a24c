/*
 * Tests a message's date window against the current time: it is expired once its end date has
 * passed and future while its start date lies ahead. A null message counts as both; a missing date
 * never triggers either test.
 */
using System;

namespace Elravan.API.Data.Communication
{
    public static class MessageExtensions
    {
        public static bool IsExpired(this IMessage message)
        {
            if (message == null)
            {
                return true;
            }

            if (message.EndDate.HasValue && message.EndDate < DateTimeOffset.Now)
            {
                return true;
            }

            return false;
        }

        public static bool IsFuture(this IMessage message)
        {
            if (message == null)
            {
                return true;
            }

            if (message.StartDate.HasValue && message.StartDate > DateTimeOffset.Now)
            {
                return true;
            }

            return false;
        }
    }
}
