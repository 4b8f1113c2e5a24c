/*
 * Routing effect that attaches the platform effect registered under the name
 * "Elravan.TableViewNoLines".
 */
namespace Elravan.Mobile.Effects
{
    public class TableViewNoLines : Xamarin.Forms.RoutingEffect
    {
        
        public TableViewNoLines() : base("Elravan.TableViewNoLines")
        {
      
        }
        
    }
}
