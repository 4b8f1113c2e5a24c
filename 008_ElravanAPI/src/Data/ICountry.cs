namespace Elravan.API.Data
{
    public interface ICountry : IDataObject
    {
        /// <summary>
        /// USA, Mexico, Guam, Canada, etc.
        /// </summary>
        string CountryName { get; set; }

        /// <summary>
        /// US, MX, GU, CA, etc.
        /// </summary>
        string CountryAbbr { get; set; }

        /// <summary>
        /// Can be null for the 99 Countries in the directory prefix (USA = 1) such as Europe, or the United Nations.
        /// <para>
        /// If non-null, then its unique to computerize phone calls using services like Asterisk.
        /// </para>
        /// </summary>
        short? CountryCode { get; set; }

        /// <summary>
        /// Set via individual options.
        /// </summary>
        CountryOptions Options { get; set; }

        /// <summary>
        /// Both flags are read from Options.
        /// </summary>
        bool IsDefault { get; }

        bool CanHaveStates { get; }

        /// <summary>
        /// Derived from the header column option bits.
        /// </summary>
        int BookHeaderColumnCount { get; }
    }
}
