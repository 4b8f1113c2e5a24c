/*
 * Base type for replies, carrying the status info; GetAsync only accepts this type or its
 * subtypes.
 */
namespace DorvaLix.MapQuest
{
    public class MapQuestResponse
    {
        public MapQuestResponseInfo Info { get; set; }
    }
}
