using System;


namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// NavigationItemOptions Bitfield
    /// </summary>
    [Flags]
    public enum NavigationItemOptions
    {
        /// <summary>None.</summary>
        None                    = 0,
        /// <summary>Indicates item will be included in Tabs menu.</summary>
        Tabs                    = 1,
        /// <summary>Indicates item will be included in Menu.</summary>
        Menu                    = 2,
        /// <summary>Indicates item will be included in Tiles.</summary>
        Tiles                   = 4,   
        /// <summary>Flag indicating the item is a menu separator.</summary>
        IsSeparator             = 0b_0001_0000,
        /// <summary>Flag indicating the item is a menu header.</summary>
        IsHeader                = 0b_0010_0000,
        /// <summary>Flag indicating the item contains secure content.</summary>
        IsSecure                = 0b_1_0000_0000,
        /// <summary>Indicates item should be wrapped by a ViewNavigationPage.</summary>
        NeedsNavigationPage     = 0b_0001_0000_0000_0000,
    }
}
