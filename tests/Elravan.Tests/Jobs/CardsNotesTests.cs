/*
 * Drives favourites, messages, notes and tasks, contacts, card groups and the note search as the
 * agent on the sample data. SignedIn waits for the tabs and then for the Chapel card, which
 * arrives by sync. Wait runs the phone loop until a task completes before reading its result.
 * OpenListingNotes pushes the notes page for that card straight onto the frame's navigation. Most
 * steps are checked on the screen and again in the database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elravan.API.Data;
using Elravan.API.Search;
using Elravan.Couchbase.Data;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.ViewModel.Private;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Elravan.Mobile.ViewModel.Private.Editors;
using Elravan.Tests.Server;
using FormsPlatform;
using Xunit;
using Database = Elravan.Couchbase.Database;
using static Elravan.Tests.Jobs.AppSession;

namespace Elravan.Tests.Jobs
{
	/// <summary>
	/// Favourites, notes and tasks, contacts, the card editor, card groupings and messages, signed in
	/// as the agent on the sample data (favourites Capitol Chapel and Lee Funeral Home, contact Dana
	/// Cole and the task "Call Dana ..." on Capitol Chapel, a Favorites message).
	/// </summary>
	[Collection("Phone")]
	public class CardsNotesTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// The listing whose notes, contacts, favourite and groups the tests change.
		/// </summary>
		static readonly Guid Chapel = new Guid("30000000-0000-0000-0000-000000000004");
		readonly ServerFixture _server;

		public CardsNotesTests(ServerFixture server) => _server = server;

		void SignedIn()
		{
			SignIn(_server);
			// The second argument shows the screen text when the wait fails.
			Assert.True(Phone.RunUntil(() => Screen.Text().Contains("[tabs]"), 30000), Screen.Text());
			// The volume's listings arrive by sync after the search page shows.
			Assert.True(Phone.RunUntil(() => Wait(Database.Current.GetCardAsync(Chapel)) != null, 30000));
		}

		static T Wait<T>(Task<T> task)
		{
			// Result is read only after the task has completed within the limit; otherwise the
			// assertion fails first.
			Assert.True(Phone.RunUntil(() => task.IsCompleted, 10000));
			return task.Result;
		}

		static T Model<T>() => (T)Screen.CurrentPage.BindingContext;

		/// <summary>The listing's notes and contacts, as its Notes action opens them.</summary>
		static NotesContactsModel OpenListingNotes()
		{
			var listing = (IDirectory)Wait(Database.Current.GetCardAsync(Chapel));
			// The push is not awaited, so Settle lets it finish before the page's model is read.
			FrameModel.Current.Navigation.PushAsync(new NotesContacts(new ListingWrapper(listing, false, null)));
			Settle();
			return Model<NotesContactsModel>();
		}

		[Fact]
		public void FavouritesShowTheirCardsAndDelete()
		{
			SignedIn();
			Tap("More");
			Tap("My Favorites");
			Assert.Contains("Capitol Chapel", Screen.Text());
			// Each favourite comes with its listing's Group loaded.
			Assert.All(Model<FavoritesModel>().Items, f => Assert.NotNull(f.Listing.Group));

			Tap("Capitol Chapel");
			Tap("View Listing");
			Assert.IsType<Mobile.View.Private.Editors.CardEditor>(Screen.CurrentPage);
			Assert.Contains("217-555-0199", Screen.Text());
			// Back with unsaved edits asks first, and staying keeps the editor.
			Model<CardEditorModel>().IsModified = true;
			Screen.Back();
			Tap("Stay Here");
			Assert.IsType<Mobile.View.Private.Editors.CardEditor>(Screen.CurrentPage);
			// Cancel, then Leave and Lose Changes, closes the editor and returns to the favourites
			// list.
			Tap("Cancel");
			Tap("Leave and Lose Changes");

			Tap("Lee Funeral Home");
			Tap("Remove Favorite");
			Tap("YES");
			Assert.DoesNotContain("Lee Funeral Home", Screen.Text());
			var lee = new Guid("30000000-0000-0000-0000-000000000001");
			// Removing the favourite on screen also deletes its record.
			Assert.Null(Wait(Database.Current.CoreCB.GetFavorite(lee)));

			// A favourite added while the list is shown appears with its card.
			Assert.True(Wait(Database.Current.CoreCB.AddFavorite(lee, false)));
			Settle();
			Assert.Contains("Lee Funeral Home", Screen.Text());
		}

		[Fact]
		public void MessageDismissedStaysDismissedForTheUser()
		{
			SignedIn();
			Tap("More");
			Tap("My Favorites");
			Assert.Contains("swipe a favorite", Screen.Text());
			Tap("Dismiss");
			Assert.DoesNotContain("swipe a favorite", Screen.Text());

			// Another phone of the same user gets the read state by sync.
			SignedIn();
			// The second SignedIn started a new app in a new data folder, so the dismissal seen
			// here can only have come back from the server.
			Tap("More");
			Tap("My Favorites");
			Assert.Contains("Capitol Chapel", Screen.Text());
			Assert.DoesNotContain("swipe a favorite", Screen.Text());
		}

		[Fact]
		public void NotesAndTasksAreAddedEditedCompletedAndDeleted()
		{
			SignedIn();
			var listing = OpenListingNotes();
			Tap("Add Note");
			Assert.Contains("Capitol Chapel\n9 Oak Ave", Screen.Text());
			Tap("Save");
			// A note with no text is refused, and Close dismisses the message.
			Assert.Contains("Please enter some note text", Screen.Text());
			Tap("Close");
			Type("Note Text", "Order the wreath");
			Tap("Save");
			// The model read before adding already holds the new note, so its Items are updated in
			// place.
			Assert.Single(listing.Items, n => n.NoteText == "Order the wreath");

			Tap("Notes/Tasks");
			Tap("Order the wreath");
			Tap("Edit Note");
			Type("Note Text", "Order the big wreath");
			Tap("Save");
			Assert.Contains("Order the big wreath", Screen.Text());

			Tap("Call Dana");
			Tap("Complete Task");
			// Complete Task marks the seeded task complete in the page's model.
			Assert.Contains(Model<NotesContactsModel>().Items, n => n.NoteText.StartsWith("Call Dana") && n.IsComplete());

			Tap("Order the big wreath");
			Tap("Delete Note");
			Tap("YES");
			Assert.DoesNotContain("Order the big wreath", Screen.Text());
			// The deleted note is gone from the store too, not only from the screen.
			Assert.DoesNotContain(Wait(Database.Current.Core.GetNotesForCardAsync(Chapel, Database.Current.FirmId.Value)), n => n.NoteText.Contains("wreath"));
		}

		[Fact]
		public void ContactsAreAddedCalledMailedEditedAndDeleted()
		{
			SignedIn();
			var listing = OpenListingNotes();
			Tap("Add Contact");
			Tap("Save");
			Assert.Contains("Contact name is required", Screen.Text());
			Tap("Close");
			Type("Contact Name", "Pat Reed");
			Type("Main Phone", "217-555-0142");
			Type("Email", "pat@example.com");
			Tap("Save");
			// A reload does not repeat the listing's contacts.
			listing.FilterCommand.Execute(null);
			Settle();
			Assert.Single(listing.Contacts, c => c.ContactName == "Pat Reed");
			// Comparing the count with the distinct RowIds catches any contact listed twice, not
			// only the new one.
			Assert.Equal(listing.Contacts.Count, listing.Contacts.Select(c => c.RowId).Distinct().Count());

			var log = new StringWriter();
			var before = Xamarin.Essentials.Launcher.Log;
			// Calls and mails go to the Launcher log while this writer replaces it; finally puts
			// the former one back so later tests see it.
			Xamarin.Essentials.Launcher.Log = log;
			try
			{
				Tap("Contacts (New)");
				// The search matches regardless of case and shows the contact's listing.
				Type("Search Text", "reed");
				Assert.DoesNotContain("Dana Cole", Screen.Text());
				Assert.Contains("Capitol Chapel", Screen.Text());
				Tap("Pat Reed");
				Tap("Call Work Phone");
				Tap("Pat Reed");
				Tap("Email");
				Assert.Contains("[dial] 217-555-0142", log.ToString());
				Assert.Contains("[email] to: pat@example.com", log.ToString());
			}
			finally
			{
				Xamarin.Essentials.Launcher.Log = before;
			}

			Tap("Pat Reed");
			Tap("Edit Contact");
			Type("Work Title", "Florist");
			Tap("Save");
			Assert.Contains(Wait(Database.Current.Core.GetContactsForListingAsync(Chapel, Database.Current.FirmId.Value)), c => c.Title == "Florist");

			Tap("Pat Reed");
			Tap("Delete Contact");
			Tap("Yes");
			Assert.DoesNotContain("Pat Reed", Screen.Text());
		}

		[Fact]
		public void CardIsSavedWithItsGroupsAndGroupsAreViewedAndDeleted()
		{
			SignedIn();
			Tap("More");
			Tap("My Groupings");
			Tap("Add Group");
			Tap("Save");
			// With no open dialog, Message is null and the assertion fails.
			Assert.Contains("Please enter a group name", Screen.OpenDialog?.Message);
			Tap("Close");
			Tap("Cancel");
			foreach (var name in new[] { "Chapels", "Spare" })
			{
				Tap("Add Group");
				Type("Group Name", name);
				Tap("Save");
			}
			Assert.Single(Model<MyGroupingsModel>().Items, g => g.GroupName == "Chapels");

			Screen.Back();
			Settle();
			Tap("My Favorites");
			Tap("Capitol Chapel");
			Tap("View Listing");
			// The group is chosen on the model directly, then saved through the page.
			Model<CardEditorModel>().Groups.Single(g => g.Group.GroupName == "Chapels").IsSelected = true;
			Tap("Save");
			Assert.Single(Wait(Database.Current.Core.GetCardGroupingsAsync(Chapel)));

			Screen.Back();
			Settle();
			Tap("My Groupings");
			Tap("Chapels");
			Tap("View Group");
			Assert.Contains("Capitol Chapel", Screen.Text());
			Screen.Back();
			Settle();

			// A group holding cards is only set inactive; an empty one is deleted.
			var groups = Model<MyGroupingsModel>().Items.ToList();
			// groups was copied before this loop because deleted groups leave Items, and their ids
			// are read afterwards.
			foreach (var name in new[] { "Chapels", "Spare" })
			{
				Tap(name);
				Tap("Delete Group");
				Tap("Yes");
				Assert.DoesNotContain(name, Screen.Text());
			}
			var chapels = (UserCardGroup)Wait(Database.Current.GetGroupAsync(groups.Single(g => g.GroupName == "Chapels").RowId));
			Assert.False(chapels.IsActive);
			Assert.Null(Wait(Database.Current.GetGroupAsync(groups.Single(g => g.GroupName == "Spare").RowId)));
		}

		[Fact]
		public void NotesAreFoundByStatusDatesUserTextAndPage()
		{
			SignedIn();
			var db = Database.Current;
			var card = Guid.NewGuid();
			var now = DateTimeOffset.Now;
			// Dates are counted in days from now, and a null count leaves that date empty.
			Note Save(string text, int noteDays, int? followDays = null, int? completeDays = null)
			{
				var n = new Note
				{
					RowId = Guid.NewGuid(), CreateDate = now, CreateUserId = db.UserId, NoteUserId = db.UserId, OwnerFirmGuid = db.FirmId.Value,
					CardGuid = card, NoteText = text, NoteDate = now.AddDays(noteDays),
					FollowUpDate = followDays == null ? null : now.AddDays(followDays.Value),
					CompleteDate = completeDays == null ? null : now.AddDays(completeDays.Value),
				};
				db.CoreCB.Save(n);
				return n;
			}
			// Traced data as NoteDate/FollowUp/Complete in days: zinnias -3/-2/-1, roses
			// -2/+5/none, lilies -1/-1/none, old note -10/none/none.
			Save("done zinnias", -3, -2, -1);
			Save("open roses", -2, 5);
			Save("late lilies", -1, -1);
			Save("old note", -10);
			string[] Find(Action<NoteSearchOptions> set)
			{
				var o = new NoteSearchOptions { OwnerFirmGuid = db.FirmId.Value, CardGuid = card };
				set(o);
				return Wait(db.Core.FindNotesAsync(o)).Select(n => n.NoteText).ToArray();
			}

			Assert.Equal(new[] { "done zinnias" }, Find(o => o.Status = NoteStatuses.Complete));
			// The old note, which has no follow-up date, is not Open here. Results come newest
			// NoteDate first, so lilies (-1) comes before roses (-2).
			Assert.Equal(new[] { "late lilies", "open roses" }, Find(o => o.Status = NoteStatuses.Open));
			// Only lilies has a follow-up already past and no completion; the roses follow-up is 5
			// days ahead.
			Assert.Equal(new[] { "late lilies" }, Find(o => o.Status = NoteStatuses.PastDue));
			// A start 5 days back leaves out the old note at -10.
			Assert.Equal(new[] { "late lilies", "open roses", "done zinnias" }, Find(o => o.StartDate = now.AddDays(-5)));
			// A range whose start and end are the same instant still finds the note dated on it.
			Assert.Equal(new[] { "late lilies" }, Find(o => { o.StartDate = now.AddDays(-1); o.EndDate = now.AddDays(-1); }));
			Assert.Equal(new[] { "open roses" }, Find(o => o.SearchText = "roses"));
			Assert.Empty(Find(o => o.FilterUserId = Guid.NewGuid()));
			// Pages count from zero. In the full order (lilies, roses, zinnias, old note), page 1
			// of size 2 holds the last two.
			Assert.Equal(new[] { "done zinnias", "old note" }, Find(o => { o.PageSize = 2; o.PageIndex = 1; }));
		}
	}
}
