using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Elravan.API.Data
{
    public static class BookVolumeExtensions
    {
        public static bool IsCurrent(this IBookVolume volume, bool useAgentDates = false)
        {
            DateTimeOffset local = DateTimeOffset.Now;
            // Midnight today in the local offset, so the checks below work on whole days.
            DateTimeOffset currentDay = new DateTimeOffset(local.Year, local.Month, local.Day, 0, 0, 0, local.Offset);

            // is the publish date < the current date -- and is the end date not met
            if (
                (volume.StartDate <= currentDay) &&
                (volume.EndDate.GetValueOrDefault(DateTimeOffset.MinValue) > currentDay))
            {
                return true;
            }

            if (useAgentDates)
            {
                // is the publish date < the current date -- and is the end date not met
                if (
                    (volume.AgentStartDate.GetValueOrDefault(DateTimeOffset.MaxValue) <= currentDay) &&
                    (volume.AgentEndDate.GetValueOrDefault(DateTimeOffset.MinValue) > currentDay))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
