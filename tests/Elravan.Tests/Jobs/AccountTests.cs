using System;
using Elravan.Document.Interaction;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Elravan.Tests.Server;
using FormsPlatform;
using Xunit;
using Xunit.Abstractions;

namespace Elravan.Tests.Jobs
{
    [Collection("Phone")]
    public class AccountTests : IClassFixture<ServerFixture>
    {
        static readonly Guid Firm = new Guid("30000000-0000-0000-0000-000000000001");
        readonly ServerFixture _server;
        readonly ITestOutputHelper _out;

        public AccountTests(ServerFixture server, ITestOutputHelper o) { _server = server; _out = o; }

        static System.Threading.Tasks.Task Provision() => ElementInteraction.DoAction(new ActionItem { ActionType = ActionTypes.SupplyEBook, ActionName = "Provision Account", Data = Firm });

        [Fact]
        public void Explore()
        {
            AppSession.SignIn(_server, AppSession.Staff, AppSession.StaffPassword);
            Provision();
            AppSession.Settle();
            AppSession.Tap("Supply e-Book");
            AppSession.Type("Select a User", "NONE OF THESE - ADD SOMEONE NEW");
            _out.WriteLine(AppSession.Settle());
            AppSession.Type("User's Email Address", "cy@example.com");
            AppSession.Type("User's First Name", "Cy");
            AppSession.Type("User's Last Name", "Fox");
            AppSession.Type("Select the volume(s)", "true");
            AppSession.Tap("Save Changes and Provide");
            _out.WriteLine(AppSession.Settle());
            AppSession.Tap("Grant Instant Access");
            _out.WriteLine(AppSession.Settle());
            AppSession.Tap("OK");
            _out.WriteLine(AppSession.Settle());
            AppSession.Type("Please enter your password", "cy12");
            AppSession.Type("Please confirm your password", "cy12");
            AppSession.Tap("Grant Instant Access");
            _out.WriteLine(AppSession.Settle());
            AppSession.Tap("OK");
            _out.WriteLine(AppSession.Settle());
        }
    }
}
