/*
 * Pairs a contact action with its contact for each button.
 */
using Elravan.API.Data;

namespace Elravan.Mobile.View.Private.Controls
{
    public struct ContactActionItem
    {
        public ContactActions Action { get; set; }
        public IContact Contact { get; set; }
    }
}
