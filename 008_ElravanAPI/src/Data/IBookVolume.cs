/*
 * A volume with a required start date, optional end and agent date bounds, and lock and selection
 * flags.
 */
using System;

namespace Elravan.API.Data
{
    public interface IBookVolume : IVolume
    {
        DateTimeOffset StartDate { get; set; }

        DateTimeOffset? EndDate { get; set; }

        DateTimeOffset? AgentStartDate { get; set; }

        DateTimeOffset? AgentEndDate { get; set; }

        bool IsLocked { get; set; }

        bool IsSelected { get; set; }
    }
}
