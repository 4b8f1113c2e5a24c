namespace Elravan.API.Data
{
    /// <summary>
    /// Defines a type of "Funeral Home"
    /// </summary>
    public interface IBusinessType : IDataObject
    {
        /// <summary>
        /// The ordering rules in the comments below apply to the online directory only;
        /// DisplayOrder governs everything else.
        /// </summary>
        string Name { get; set; }

        int DisplayOrder { get; set; }

        /// <summary>
        /// Sort order of <see cref="IBusinessType"/> instances using the <see cref="BusinessTypeOptions.IsDefault"/> option
        /// is considered the first item for the online directory.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// Sort order of <see cref="IBusinessType"/> instances using the <see cref="BusinessTypeOptions.BuyersGuide"/> option
        /// is considered the second item for the online directory.
        /// </summary>
        bool IsBuyersGuide { get; }

        /// <summary>
        /// Sort order of <see cref="IBusinessType"/> instances using the <see cref="BusinessTypeOptions.SeeAlso"/> option
        /// is considered the last item for the online directory.
        /// </summary>
        bool IsSeeAlso { get; }

        /// <summary>
        /// Reflects the OrderStateCity option flag.
        /// </summary>
        bool IsOrderStateCity { get; }

        string BookName { get; }

        string BookSubName { get; }

        string BookNameNoSpaces { get; }
    }
}
