namespace Elravan.API.Data
{
    /// <summary>
    /// The working-copy database: a book database of the volume being edited.
    /// </summary>
    public interface IDatabaseWorkingCopy : IDatabaseEBook
    {
    }
}
