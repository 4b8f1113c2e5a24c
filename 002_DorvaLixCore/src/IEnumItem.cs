namespace DorvaLix.Core
{
    /// <summary>
    /// IEnumItem interface exposes properties that are to be included in
    /// the implementations of the EnumItem class.
    /// </summary>
    public interface IEnumItem
    {
        /// <summary>
        /// Text
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Name
        /// </summary>
        string Name { get; }
    }
}
