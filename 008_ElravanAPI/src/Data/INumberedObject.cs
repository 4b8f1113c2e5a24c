using System;

namespace Elravan.API.Data
{
    /// <summary>
    /// Base object that is used to number an air airpord or city newspaper
    /// </summary>
    public interface INumberedObject
    {
        /// <summary>
        /// Specifies the id of the air airport or city newspaper object
        /// </summary>
        Guid ItemId { get; set; }

        /// <summary>
        /// Specifies owner of the newspaper (only applies to airports at the moment)
        /// </summary>
        Guid OwnerId { get; set; }

        /// <summary>
        /// Specifies the number the group will appear in the book
        /// </summary>
        int Number { get; set; }

        /// <summary>
        /// Specifies whether to display this airport/cyt news, or not - based on state code
        /// </summary>
        Boolean IsInUse { get; set; }

        /// <summary>
        /// If it is an airport, this is the name of the airport; for city news, this is the name of the directory
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Gets any additional information that should print (ICAO for an airport)
        /// </summary>
        String Extra { get; set; }
    }
}
