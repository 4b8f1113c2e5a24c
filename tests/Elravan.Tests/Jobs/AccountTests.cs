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
        readonly ServerFixture _server;
        readonly ITestOutputHelper _out;

        public AccountTests(ServerFixture server, ITestOutputHelper o) { _server = server; _out = o; }

        [Fact]
        public void Explore()
        {
            AppSession.SignIn(_server);
            AppSession.Tap("More");
            AppSession.Tap("My Firm");
            AppSession.Tap("Ann Lee");
            var p = Screen.CurrentPage;
            _out.WriteLine(p.BindingContext + " " + ((Xamarin.Forms.ContentPage)p).Content.BindingContext);
            void Walk(Xamarin.Forms.Element e, int d) { _out.WriteLine(new string(' ', d) + e.GetType().Name + " " + (e as Xamarin.Forms.BindableObject).BindingContext); foreach (var c in ((Xamarin.Forms.IElementController)e).LogicalChildren) Walk(c, d + 1); }
            Walk(p, 0);
        }
    }
}
