using System.ComponentModel;

using DorvaLix.Core;

namespace Elravan.API.Data
{
    /// <summary>
    /// Colors associated with <see cref="ICard"/> instances.
    /// </summary>
    /// <remarks>
    /// <para>
    /// While the <see cref="Colors"/> are actually held in a byte in the database,
    /// serialization as a character is appropriate since the enumeration is
    /// only a few possible values.
    /// </para>
    /// </remarks>
    /// <seealso cref="ICard"/>
    public enum Colors : byte
    {
        /// <summary>
        /// Each value's underlying byte is an ASCII letter code. NotSet uses '*' and has an empty
        /// description.
        /// </summary>
        [Description("")]
        NotSet = (byte)'*',
        [CodeName("color red")]
        Red = (byte)'R',
        [CodeName("color yellow")]
        Yellow = (byte)'Y',
        [CodeName("color green")]
        Green = (byte)'G',
        [CodeName("color blue")]
        Blue = (byte)'B',
        /// <summary>
        /// Gray uses 'A' and black uses 'K', so neither is its own initial; keep these codes as
        /// they are when mapping stored values.
        /// </summary>
        [CodeName("color gray")]
        Gray = (byte)'A',
        [CodeName("color black")]
        Black = (byte)'K'
    }
}
