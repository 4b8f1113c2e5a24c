/*
 * Builds a text sort key by prefixing an area's description with a digit. Sorted keys therefore
 * put Core first, then unlisted areas, then International, BuyersGuide and Other.
 */
using DorvaLix.Core;
using Newtonsoft.Json;

namespace Elravan.API.Data.User
{
    public static class UserDownloadAreaExtensions
    {
        public static string SortName(this IUserDownloadArea area)
        {
            // Areas not matched by the switch keep this value of 3.
            int sort = 3;

            switch (area.DownloadArea)
            {
                case UserDownloadAreas.Core:
                    sort = 1;
                    break;
                case UserDownloadAreas.International:
                    sort = 7;
                    break;
                case UserDownloadAreas.BuyersGuide:
                    sort = 8;
                    break;
                case UserDownloadAreas.Other:
                    sort = 9;
                    break;
            }

            return $"{sort}{area.DownloadArea.GetDescription()}";
        }
    }
}
