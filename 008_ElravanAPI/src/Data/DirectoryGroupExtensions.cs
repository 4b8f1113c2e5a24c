/*
 * Reads a directory group's layout switches. Each method tests one DirectoryGroupOptions flag in
 * the group's Options bit field and ignores every other bit. A null group throws, because every
 * method reads Options directly.
 */
using DorvaLix.Core;
using Newtonsoft.Json;

namespace Elravan.API.Data
{
	public static class DirectoryGroupExtensions
	{
		public static bool IsMasterList(this IDirectoryGroup group)
		{
			// Masking and comparing with the flag means that if a flag constant combines several
			// bits, all of them must be set to get true. For example, Options 0b0110 masked with
			// 0b0010 gives 0b0010, which equals the flag, so the result is true. A flag whose
			// value is 0 would always give true.
			return (group.Options & DirectoryGroupOptions.IsMasterList) == DirectoryGroupOptions.IsMasterList;
		}
		public static bool NumberCities(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.NumberCities) == DirectoryGroupOptions.NumberCities;
		}
		public static bool CompactCities(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.CompactCities) == DirectoryGroupOptions.CompactCities;
		}
		public static bool BusinessTypeAsCity(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.BusinessTypeAsCity) == DirectoryGroupOptions.BusinessTypeAsCity;
		}
		public static bool PageHeaderShowsCities(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.PageHeaderShowsCities) == DirectoryGroupOptions.PageHeaderShowsCities;
		}
		public static bool AllowBlankLines(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.AllowBlankLines) == DirectoryGroupOptions.AllowBlankLines;
		}
		public static bool UseFillers(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.UseFillers) == DirectoryGroupOptions.UseFillers;
		}
		public static bool AllowsTextEntries(this IDirectoryGroup group)
		{
			return (group.Options & DirectoryGroupOptions.AllowsTextEntries) == DirectoryGroupOptions.AllowsTextEntries;
		}
        public static bool UseStateHeaders(this IDirectoryGroup group)
        {
            return (group.Options & DirectoryGroupOptions.UseStateHeaders) == DirectoryGroupOptions.UseStateHeaders;
        }
    }
}
