/*
 * Pairs one source item with one destination item. Name joins both names with " <-> ", and a null
 * side adds nothing.
 */
namespace DorvaLix.Document.Processing
{
    public class MappingItem : IDataItem
    {
        public MappingItem(IDataItem source, IDataItem destination)
        {
            Source = source;
            Destination = destination;
        }

        public IDataItem Source { get; }

        public IDataItem Destination { get; }

        public int Index { get; set; }

        public string Name => Source?.Name + " <-> " + Destination?.Name;
    }
}
