namespace Elravan.API.Data
{
    /// <summary>
    /// The supported Ad Widths within Redrbook.
    /// </summary>
    /// <remarks>
    /// <para>
    /// While the <see cref="AdWidths"/> are actually held in a byte in the database,
    /// an Int32 serialization is appropriate since there are no values
    /// higher than <code>3</code>.
    /// </para>
    /// </remarks>
    public enum AdWidths : int
    {
        /// <summary>
        /// Values must stay within 0–3 to fit the byte column described above.
        /// </summary>
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3
    }
}
