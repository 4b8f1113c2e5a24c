/*
 * A state heading element for the mobile document that moves its name down slightly on iOS. It
 * builds its tap actions from the state association text stored in the database, with emails as
 * primary actions and websites and faxes as secondary ones.
 */
using Elravan.API.Data;
using Elravan.Couchbase;
using Elravan.Document;
using Elravan.Document.Interaction;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elravan.Mobile.Document
{
	public class State : Elravan.Document.State
	{
		/// <summary>
		/// Makes the iOS shift happen only once, because Render runs on every redraw and the name
		/// would otherwise keep moving down.
		/// </summary>
		private bool _isSpaceAdded;
		public State(Elravan.Document.Document document, IState item, ICountry country, Elravan.Document.Group group = null) : base(document, item, country, group)
		{
		}

		public override void Render(DocumentRenderer renderer)
		{
			//We have different rendering engines for iOS and Android.  The space between this title and email need to be just slightly fatter on iOS
			if (Device.RuntimePlatform == Device.iOS && !_isSpaceAdded)
			{
				_name.Top += 3;
				_isSpaceAdded = true;
			}
			base.Render(renderer);
		}

		public override async Task<ActionItemList> GetActionsAsync(Elravan.Document.Document document)
		{
			var ail = new ActionItemList
			{
				ElementTitle = _name.Text + " State Association"
			};

			// ConfigureAwait(false) lets the rest of this method run off the calling thread.
			var si = await Database.Current.EBook.GetStateAsync(DataItemId).ConfigureAwait(false);
			if (!string.IsNullOrWhiteSpace(si?.StateAssn))
			{
				// Line breaks become spaces before the text is scanned for emails, websites and
				// faxes.
				var stateAssn = si.StateAssn.Replace("\r\n", " ");
				foreach (var email in TextHelpers.GetEmailsFromString(stateAssn))
				{
					ail.AddAction(ActionTypes.Email, ActionPriorities.Primary, email);
				}

				foreach (var website in TextHelpers.GetWebsitesFromString(stateAssn))
				{
					ail.AddAction(ActionTypes.Website, ActionPriorities.Secondary, website);
				}

				foreach (var fax in TextHelpers.GetFaxesFromString(stateAssn))
				{
					ail.AddAction(ActionTypes.Fax, ActionPriorities.Secondary, fax).ActionName = "Send Fax to " + fax;
				}
			}

			return ail;
		}
	}
}
