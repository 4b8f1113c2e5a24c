/*
 * Exercises the API's extension methods, search options and invoice action view model with xUnit.
 * The tests cover directory listing texts and visibility, user volumes and deletion, invoice
 * totals, balance and ageing, edit rights for contacts and notes, search filters, and the invoice
 * action list. Each test builds its own objects, so no state is shared between tests. The nested
 * InvoiceActions, Commands and Command let the view model build and run its commands without a UI,
 * and they record the dialled phone so it can be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.Accounting;
using Elravan.API.Data.User;
using Elravan.API.EBook;
using Elravan.API.Generic.Accounting;
using Elravan.API.Models.Accounting;
using Elravan.API.Search;
using Elravan.API.Search.Result;
using Elravan.API.Security;
using Xunit;
using Directory = Elravan.API.Generic.Directory;

namespace Elravan.Tests.Api
{
    public class ApiTests
    {
        [Fact]
        public void DirectoryTextsJoinPresentPartsAndPrefixLocalNumbers()
        {
            var d = new Directory(null) { CardName = "Acme Air", Address1 = "1 Main St", CityName = "Springfield", StateName = "Illinois", PostalCode = "62701" };

            // Present parts are joined by newlines, with the postal code after the city and two
            // spaces; the state name is left out of this text.
            Assert.Equal("Acme Air\n1 Main St\nSpringfield  62701", DirectoryExtensions.CompanyNameAddress(d));
            // Without StateAbbr the full state name is used; once StateAbbr is set, the
            // abbreviation replaces it.
            Assert.Equal("Springfield, Illinois", DirectoryExtensions.CityNameStateAbbr(d));
            d.StateAbbr = "IL";
            Assert.Equal("Springfield, IL", DirectoryExtensions.CityNameStateAbbr(d));
            Assert.Equal("IL, Springfield", d.StateAbbrCityName);

            // A local number gets the given area code prefixed. A number with its own "(312)"
            // keeps that code, rewritten as "312-". Blank input gives null.
            Assert.Equal("217-555-1234", d.PhoneWithAreaCode("555-1234", "217"));
            Assert.Equal("312-555-1234", d.PhoneWithAreaCode("(312) 555-1234", "217"));
            Assert.Null(d.PhoneWithAreaCode(" ", "217"));
        }

        [Fact]
        public void TransparentListingsShowOnlyWithAnAd()
        {
            // A transparent listing with zero ad width counts as having no ad even with height 2,
            // so it is hidden; width One makes it visible.
            var d = new Directory(null) { Options = DirectoryOptions.Transparent, AdWidth = AdWidths.Zero, AdHeight = 2 };
            Assert.False(d.HasAd);
            Assert.False(d.IsVisibleInBook());

            d.AdWidth = AdWidths.One;
            Assert.True(d.IsVisibleInBook());
        }

        [Fact]
        public void UserVolumesPickTheHighestAndDeletingGhostsTheUser()
        {
            var user = new GenericUser { FirmGuid = Guid.NewGuid(), Volumes = new List<UserVolume> { new UserVolume { Volume = "H" }, new UserVolume { Volume = "J" }, new UserVolume { Volume = "I" } } };

            Assert.Equal("J", user.HighestVolume().Volume);
            Assert.Equal("I", user.HasVolume('I').Volume);
            Assert.Null(user.HasVolume('K'));
            Assert.Null(new GenericUser().HighestVolume());

            // Deleting moves the user to the ghosted-users firm, empties the volumes and locks the
            // user out.
            user.SetDeleted();
            Assert.Equal(Elravan.API.Data.Consts.GhostedUsersFirmId, user.FirmGuid);
            Assert.Empty(user.Volumes);
            Assert.True(user.IsLockedOut);
        }

        [Fact]
        public void InvoiceTotalsBalanceAndAgeing()
        {
            // The invoice is dated 45 days back on Net30 terms, so it is 15 days overdue, and the
            // expected ageing bucket is Sixty.
            var header = new Header { InvoiceType = InvoiceTypes.Invoice, InvoiceDate = DateTimeOffset.Now.AddDays(-45), Terms = InvoiceTerms.Net30 };
            header.LineItems.Add(new LineItem { Quantity = 2, Amount = 50 });
            header.LineItems.Add(new LineItem { Quantity = 1, Amount = 25 });
            header.Payments.Add(new Payment { Amount = 0 });

            // The total is 2×50 + 1×25 = 125. A payment of zero does not count as a payment.
            Assert.Equal(125, header.LineItems.TotalAmount());
            Assert.False(header.HasPayments());
            Assert.True(header.IsPastDue());
            Assert.Equal(DaysOld.Sixty, header.DaysOld());

            header.Payments.Add(new Payment { Amount = 100 });
            // The balance is 125 − 0 − 100 = 25. Paying the last 25 ends the past-due state, and
            // ageing returns to Current even though the date is unchanged.
            Assert.Equal(25, header.BalanceDue());
            Assert.True(header.HasPayments());

            header.Payments.Add(new Payment { Amount = 25 });
            Assert.False(header.IsPastDue());
            Assert.Equal(DaysOld.Current, header.DaysOld());

            // Purchase orders and a null header accept no payments.
            header.InvoiceType = InvoiceTypes.PurchaseOrder;
            Assert.False(header.AcceptsPayments());
            Assert.False(((IHeaderBase)null).AcceptsPayments());
        }

        [Fact]
        public void ContactsAndNotesAreEditedOnlyByTheirFirmOrAuthor()
        {
            // Fake.Of builds interface instances from the properties of anonymous objects. Editing
            // is allowed when the owner firm is the user's firm or when the creator or writer is
            // the user; when neither holds, it is refused.
            var user = Elravan.Tests.Layout.Fake.Of<IUserBase>(new { RowId = Guid.NewGuid(), FirmGuid = (Guid?)Guid.NewGuid() });
            IContact Contact(Guid firm, Guid creator) => Elravan.Tests.Layout.Fake.Of<IContact>(new { OwnerFirmGuid = firm, CreateUserId = creator });
            INote Note(Guid firm, Guid writer) => Elravan.Tests.Layout.Fake.Of<INote>(new { OwnerFirmGuid = firm, NoteUserId = writer });

            Assert.Equal(new[] { true, true, false }, new[] { Contact(user.FirmGuid.Value, Guid.NewGuid()), Contact(Guid.NewGuid(), user.RowId), Contact(Guid.NewGuid(), Guid.NewGuid()) }.Select(c => c.CanEdit(user)));
            Assert.Equal(new[] { true, true, false }, new[] { Note(user.FirmGuid.Value, Guid.NewGuid()), Note(Guid.NewGuid(), user.RowId), Note(Guid.NewGuid(), Guid.NewGuid()) }.Select(n => n.CanEdit(user)));
        }

        [Fact]
        public void SearchOptionFilters()
        {
            // Default product options filter to active items, and the first IsActive option is
            // null. LimitString stays empty until PageSize is set; for example, 25 gives " LIMIT
            // 25".
            var products = new ProductOptions();
            Assert.True(products.IsActive.Value);
            Assert.Null(products.IsActiveOptions[0].Value);
            Assert.Equal(" LIMIT 25", new ProductOptions { PageSize = 25 }.LimitString);
            Assert.Equal(string.Empty, products.LimitString);

            var notes = new NoteSearchOptions();
            // The Guid.Empty entry is the all-users choice. Setting FilterUserId selects the
            // matching user, and selecting the all-users entry clears FilterUserId to null.
            var all = new UserResult { RowId = Guid.Empty };
            var bob = new UserResult { RowId = Guid.NewGuid() };
            notes.Users.Add(all);
            notes.Users.Add(bob);

            notes.FilterUserId = bob.RowId;
            Assert.Same(bob, notes.Users.SelectedItem);
            notes.Users.SelectedItem = all;
            Assert.Null(notes.FilterUserId);
        }

        [Fact]
        public void InvoiceActionsFollowPhoneAndAdminRightsWithTheirResourceTexts()
        {
            var actions = new InvoiceActions();
            var header = new Header { Phone = "217-555-1234" };
            var admin = new GenericUser();
            admin.IsCompanyAdmin(true);

            // An admin with a phone gets five actions: the first is the default and the last is
            // destructive. A non-admin without a phone gets three, and a null header gives none.
            actions.PopulateActions(header, admin);
            Assert.Equal(new[] { "Edit", "Print", "Copy", "Call 217-555-1234", "Delete" }, actions.Actions.Select(a => a.Text));
            Assert.True(actions.Actions[0].IsDefault);
            Assert.True(actions.Actions[4].IsDestructive);

            var call = actions.Actions[3];
            // Running the call command with its Tag reaches DoCall, which records the number in
            // Called.
            call.Command.Execute(call.Tag);
            Assert.Equal("217-555-1234", actions.Called);

            actions.PopulateActions(new Header(), new GenericUser());
            Assert.Equal(new[] { "Edit", "Print", "Copy" }, actions.Actions.Select(a => a.Text));
            actions.PopulateActions(null, admin);
            Assert.Empty(actions.Actions);

            // The key "Email Command" in the models assembly's resources resolves to "Email".
            Assert.Equal("Email", new ResourceManager("Elravan.API.Models.Resources", typeof(Header).Assembly).GetString("Email Command"));
        }

        /// <summary>
        /// DoCall records the phone, and every other action completes at once.
        /// </summary>
        private class InvoiceActions : InvoiceActionsViewModel
        {
            public InvoiceActions() : base(new Commands()) { }
            public string Called { get; private set; }
            protected override Task DoCall(string phone) { Called = phone; return Task.CompletedTask; }
            protected override Task DoEdit() => Task.CompletedTask;
            protected override Task DoPrint() => Task.CompletedTask;
            protected override Task DoCopy() => Task.CompletedTask;
            protected override Task DoPayment() => Task.CompletedTask;
            protected override Task DoEmail(string email) => Task.CompletedTask;
            protected override Task DoDelete() => Task.CompletedTask;
        }

        /// <summary>
        /// The canExecute delegates are ignored; each command wraps its action and casts the
        /// parameter to T.
        /// </summary>
        private class Commands : ICommandCreator
        {
            public ICommand CreateCommand(Action execute) => new Command(_ => execute());
            public ICommand CreateCommand<T>(Action<T> execute) => new Command(p => execute((T)p));
            public ICommand CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute) => new Command(p => execute((T)p));
            public ICommand CreateCommand(Action execute, Func<bool> canExecute) => new Command(_ => execute());
        }

        /// <summary>
        /// CanExecute always returns true, and CanExecuteChanged never fires.
        /// </summary>
        private class Command(Action<object> execute) : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => execute(parameter);
        }
    }
}
