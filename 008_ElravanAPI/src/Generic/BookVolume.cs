/*
 * Copies an IBookVolume into a plain, settable BookVolume snapshot. ToGeneric copies the stored
 * dates and flags straight across and fills IsCurrent, Title and BookYear by calling methods on
 * the source, so the copy holds those values as they were at conversion time.
 */
using System;
using Elravan.API.Data;

namespace Elravan.API.Generic
{
    public class BookVolume : IBookVolume
    {
        public string Volume { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public DateTimeOffset? AgentStartDate { get; set; }
        public DateTimeOffset? AgentEndDate { get; set; }
        public bool IsLocked { get; set; }
        public bool IsSelected { get; set; }
        public bool IsCurrent { get; set; }
        public string Title { get; set; }
        public int BookYear { get; set; }
    }

    public static class GenericBookVolumeExtensions
    {
        public static BookVolume ToGeneric(this IBookVolume volume)
        {
            // IsCurrent is a method call on the source, made once here with false as its argument,
            // so the copy's flag does not follow later changes to the source.
            return new BookVolume
            {
                Volume = volume.Volume,
                StartDate = volume.StartDate,
                EndDate = volume.EndDate,
                AgentStartDate = volume.AgentStartDate,
                AgentEndDate = volume.AgentEndDate,
                IsLocked = volume.IsLocked,
                IsSelected = volume.IsSelected,
                IsCurrent = volume.IsCurrent(false),
                Title = volume.DisplayNameFromVolume(),
                BookYear = volume.BookYearFromVolume()
            };
        }
    }
}
