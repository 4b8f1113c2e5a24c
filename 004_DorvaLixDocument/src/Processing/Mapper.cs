/*
 * Pairs items from a source list with items from a destination list into MappingList. Both lists
 * must be assigned before any call, or the call throws. Adding a mapping takes its items out of
 * any side that disallows multiple mappings. Removing a mapping puts them back if no item with
 * that name is left.
 */
namespace DorvaLix.Document.Processing
{
    using System.Collections.ObjectModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class Mapper<S, D>
        where S : IDataItem
        where D : IDataItem
    {
        public string DocumentName { get; set; }

        public IDataItemCollection<S> SourceList { get; protected set; }

        public IDataItemCollection<D> DestinationList { get; protected set; }

        public ObservableCollection<MappingItem> MappingList { get; } = new ObservableCollection<MappingItem>();

        public void MapByName()
        {
            if (SourceList == null || DestinationList == null) {
                throw new Exception("Please create SourceList and DestinationList");
            }

            // Works on snapshots because AddMapping can remove items from the live lists during
            // the loop.
            var destinationList = DestinationList.ToList();

            foreach (var source in SourceList.ToList()) {
                // The first destination whose name matches, ignoring case, wins. Sources with no
                // match are left unmapped.
                var destination = destinationList.FirstOrDefault(i => i.Name.Equals(source.Name, StringComparison.OrdinalIgnoreCase));
                if (destination != null) {
                    AddMapping(new MappingItem(source, destination));
                }
            }
        }

        public bool RemoveMapping(MappingItem item)
        {
            if (SourceList == null || DestinationList == null) {
                throw new Exception("Please create SourceList and DestinationList");
            }

            // Returns false without changing any list when the item is not in MappingList.
            var index = MappingList.IndexOf(item);
            if (index == -1) {
                return false;
            }

            MappingList.Remove(item);

            // Items come back at the end of their list. The casts throw if the mapping holds an
            // item of another type.
            if (!SourceList.Exists(item.Source.Name)) {
                SourceList.Add((S)item.Source);
            }
            if (!DestinationList.Exists(item.Destination.Name)) {
                DestinationList.Add((D)item.Destination);
            }

            return true;
        }

        public void AddMapping(MappingItem item)
        {
            if (SourceList == null || DestinationList == null) {
                throw new Exception("Please create SourceList and DestinationList");
            }

            // have to be this order (mapping, sourceremove) becaue of how the view is bound
            MappingList.Add(item);

            // Single-use sides drop the item. Sides that allow multiple mappings keep it available
            // for further pairs.
            if (!SourceList.AllowMultipleMappings) {
                SourceList.Remove((S)item.Source);
            }

            if (!DestinationList.AllowMultipleMappings) {
                DestinationList.Remove((D)item.Destination);
            }
        }
    }
}
