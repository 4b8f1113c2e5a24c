/*
 * Plain item identified only by a settable name and index.
 */
namespace DorvaLix.Document.Processing
{
    public class NamedDataItem : IDataItem
    {
        public int Index { get; set; }

        public string Name { get; set; }
    }
}
