using System;

namespace Elravan.Document
{
    /// <summary>
    /// Options for generating a new document
    /// </summary>
    public class DocumentOptions
    {
        public DocumentOptions()
        {
            StartingPageNumber = 1;
            IncludeBookFillers = true;
            IncludeFillerAds = true;
            FillFillers = true;
            RevealElements = false;
            ShowExtraInformation = true;
            ShowAds = true;
            IncludeOldAds = false;
            UseLongHeaderTitles = true;
            IncludePageNumbersInTitles = false;
            IncludeDebugInformation = false;
        }

        /// <summary>
        /// Volume letter used on the startup to indicate the volume number
        /// </summary>
        public string Volume { get; set; }

        /// <summary>
        /// Can't read volume directly because it could be "A1", which means 2013
        /// </summary>
        public int BookYear => BookYearFromVolume(Volume);

        /// <summary>
        /// Maps the first character of a volume code to a book year; only the first character is
        /// read, so "A1" gives the same year as "A".
        /// </summary>
        public static int BookYearFromVolume(string volume)
        {
            // A null, empty or blank volume gives year 0.
            if (string.IsNullOrWhiteSpace(volume))
                return 0;
            switch (volume[0])
            {
                case '*':
                    // '*' means the next book: before August it is this year's, from August on it
                    // is next year's.
                    if (DateTime.Today.Month < 8)
                        return DateTime.Today.Year;
                    return DateTime.Today.Year + 1;
                case 'Z':
                    return 2012;
                default:
                    // Letters count up from 2013, so 'A' is 2013 and 'C' is 2015. Any other
                    // character is measured from 'A' as well, so lowercase letters or digits give
                    // years far from these.
                    return 2013 + (volume[0] - 'A');
            }
        }

        /// <summary>
        /// Starting page number for the books
        /// </summary>
        public int StartingPageNumber { get; set; }

        /// <summary>
        /// Will attach advertising to all listings
        /// </summary>
        public bool ShowAds { get; set; }

        /// <summary>
        /// Debug information for the layout
        /// </summary>
        public bool IncludeDebugInformation { get; set; }

        /// <summary>
        /// Should we include the book fillers (like the key to symbols)
        /// </summary>
        public bool IncludeBookFillers { get; set; }
        
        /// <summary>
        /// Should we use fillers in the information area if an ad is not available with the exact height
        /// </summary>
        public bool IncludeFillerAds { get; set; }

        /// <summary>
        /// If we are using filler ads, do we need to use them
        /// </summary>
        public bool FillFillers { get; set; }

        /// <summary>
        /// Shows telephone books, airports, etc.
        /// </summary>
        public bool ShowExtraInformation { get; set; }

        public bool RevealElements { get; set; }

        /// <summary>
        /// If we should include old ads
        /// </summary>
        public bool IncludeOldAds { get; set; }

        /// <summary>
        /// Path to load ads from
        /// </summary>
        public string AdFilePath { get; set; }

        /// <summary>
        /// Generates header titles with the full city/country name instead makeshift url-like codes
        /// </summary>
        public bool UseLongHeaderTitles { get; set; }

        /// <summary>
        /// Indicates if we should include page numbers in generated headers
        /// </summary>
        public bool IncludePageNumbersInTitles { get; set; }

        /// <summary>
        /// Disables numbering
        /// </summary>
        public bool NoNumbering { get; set; }

        /// <summary>
        /// Cut off website codes to reduce space usage
        /// </summary>
        public bool TruncateWebsites { get; set; }
    }
}
