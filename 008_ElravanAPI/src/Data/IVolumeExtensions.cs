/*
 * Maps a volume's leading letter to an edition year and back, and builds display titles from it.
 * '*' is the working copy, year -1. 'Z' is 2012, and other letters count up from 'A' as 2013.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Elravan.API.Data
{
    public static class IVolumeExtensions
    {
		public static int BookYearFromVolume(this IVolume vol)
		{
			return BookYearFromVolume(vol.Volume);
		}
		public static int BookYearFromVolume(string volume)
		{
			if (string.IsNullOrWhiteSpace(volume))
				return 0;
			else if (volume[0] == '*')
				return -1;
			// 'C' is 67, so 2013 + (67 - 65) = 2015. A blank volume gives year 0 and displays as
			// "0 Edition".
			if (volume[0] == 'Z')
				return 2012;
			else
				return (2013 + (volume[0] - 65));
		}

		public static string DisplayNameFromVolume(this IVolume vol)
		{
			return DisplayNameFromVolume(vol.Volume);
		}
		public static string DisplayNameFromVolume(string volume)
		{
			int year = BookYearFromVolume(volume);

			if (year == -1)
				return "Working Copy";
			else
				return $"{year} Edition";
		}

		public static string VolumeLetterFromBookYear(int year)
		{
			if (year == -1)
				return "*";
			else if (year == 2012)
				return "Z";
			else
				return ((char)(year - 2013 + 65)).ToString();
		}
	}

    public static class IVolumeAndQuantityExtensions
    {
		public static int UserCount(this IVolumeAndQuantity volume)
		{
			// Quantity 3 gives 3 * 2 + 1 = 7.
			return (volume.Quantity * 2 + 1);
		}
		public static string Title(this IVolumeAndQuantity volume)
		{
			int year = volume.BookYearFromVolume();

			if (year == -1)
				return "Working Copy";
			else
				return $"e-RED BOOK {year}";
		}
	}
}
