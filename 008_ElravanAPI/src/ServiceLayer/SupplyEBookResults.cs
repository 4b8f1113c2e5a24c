/*
 * OK is 0, so default(SupplyEBookResults) reads as OK; Error sits at 99.
 */
namespace Elravan.API.ServiceLayer
{
    public enum SupplyEBookResults : int
    {
        OK              = 0,
        DifferentFirm   = 1,
        InvalidData     = 2,
        EmailNotSent    = 3,
        Error           = 99
    }
}
