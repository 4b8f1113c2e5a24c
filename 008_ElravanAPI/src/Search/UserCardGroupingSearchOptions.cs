/*
 * Names the group whose contents are searched; Reset leaves GroupId unchanged because it sets
 * nothing.
 */
using System;

namespace Elravan.API.Search
{
    public class UserCardGroupingSearchOptions : SearchOptionsBase
    {
        public Guid GroupId { get; set; }

        public override void Reset()
        {
        }
    }
}
