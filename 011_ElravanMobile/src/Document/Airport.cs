
/*
 * Mobile airport element whose only change from its base is how it finds the state it belongs to,
 * working from the owner it holds.
 */
using Xamarin.Forms;
using Xamarin.Essentials;

using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.Document;

namespace Elravan.Mobile.Document
{
    public class Airport : Elravan.Document.Airport
    {
        public Airport(Elravan.Document.Document document, IAirport dataItem, Elravan.Document.Group group = null, IDataElement owner = null)
            : base(document, dataItem, group, owner)
        {
        }

        public override IState StateOwner
        {
            get
            {
                // A Country owner defers to that country's own StateOwner, a State owner yields
                // its data item, and any other owner, null included, yields null.
                switch (_owner)
                {
                    case Elravan.Document.Country owningCountry:
                        return owningCountry.StateOwner;

                    case State owningState:
                        return owningState.DataItem;

                    default:
                        return null;

                }

            }
        }
    }
}
