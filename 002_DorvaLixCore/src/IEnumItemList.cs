using System.Collections;
using System.Collections.Generic;


namespace DorvaLix.Core
{
    /// <summary>
    /// IEnumItemList exposes the methods of a list that holds IEnumItem objects.
    /// </summary>
    public interface IEnumItemList : IList
    {
        /// <summary>
        /// Find method
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        IEnumItem Find( object value );

        /// <summary>
        /// FindValue method
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        object FindValue( object item );

        /// <summary>
        /// SortedByText method sorts the source collection by the Text property of the EnumItem
        /// source class.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IEnumItem> SortedByText();
    }
}
