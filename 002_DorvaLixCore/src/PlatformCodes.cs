namespace DorvaLix.Core
{
    /// <summary>
    /// PlatformCodes enum.
    /// </summary>
    public enum PlatformCodes : byte
    {
        /// <summary>
        /// NotSet.
        /// </summary>
        NotSet = 42, // * (42)
        /// <summary>
        /// Android.
        /// </summary>
        Android = 65, // A
        /// <summary>
        /// iOS.
        /// </summary>
        iOS = 73, // I
        /// <summary>
        /// Linux.
        /// </summary>
        Linux = 76, // L
        /// <summary>
        /// Mac.
        /// </summary>
        Mac = 77, // M
        /// <summary>
        /// UWP.
        /// </summary>
        UWP = 85, // U
        /// <summary>
        /// Web.
        /// </summary>
        Web = 87, // W
        /// <summary>
        /// Windows.
        /// </summary>
        Windows = 78, // N
    }
}
