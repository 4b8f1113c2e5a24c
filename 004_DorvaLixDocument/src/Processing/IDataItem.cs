/*
 * What both sides of a mapping provide: a position index and a lookup name.
 */
namespace DorvaLix.Document.Processing
{
    public interface IDataItem
    {
        int Index { get; set; }

        string Name { get; }
    }
}
