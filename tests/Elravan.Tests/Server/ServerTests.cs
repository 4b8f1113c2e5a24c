/*
 * Runs the server in-process on a loopback port over data.json and drives it through the same
 * client classes an app would use. ServerFixture builds and starts one server that every test in
 * ServerTests shares through its URL. The tests cover sign-in, account creation, staff supply,
 * invoice printing, CMS text and forms, geocoding and Couchbase Lite replication. Tests that write
 * change this shared server, so each uses emails or new guids that no other test reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLix.CMS.API;
using DorvaLix.CMS.API.ServiceLayer;
using Couchbase.Lite;
using Couchbase.Lite.Sync;
using DorvaLix.MapQuest;
using Elravan.API.Generic;
using Elravan.API.Generic.Accounting;
using Elravan.API.Security;
using Elravan.API.ServiceLayer;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xunit;
using Directory = Elravan.API.Generic.Directory;
using User = Elravan.API.Generic.User;

namespace Elravan.Tests.Server
{
	/// <summary>
	/// The stand-in server on a loopback port, over the sample data file.
	/// </summary>
	public sealed class ServerFixture : IAsyncLifetime
	{
		WebApplication _app;
		public string Url { get; private set; }

		public async Task InitializeAsync()
		{
			// Port 0 lets the OS choose a free port; the real address is only known after
			// StartAsync, which is why Url is read from _app.Urls afterwards.
			_app = ElravanServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(AppContext.BaseDirectory, "data.json") });
			await _app.StartAsync();
			// The trailing slash lets string concatenation such as _url + "ebookj/" form a valid
			// path.
			Url = _app.Urls.First() + "/";
		}

		public async Task DisposeAsync() => await _app.DisposeAsync();
	}

	public class ServerTests : IClassFixture<ServerFixture>
	{
		static readonly Guid Agent = new Guid("20000000-0000-0000-0000-000000000001");
		static readonly Guid Staff = new Guid("20000000-0000-0000-0000-000000000002");
		static readonly Guid Firm = new Guid("30000000-0000-0000-0000-000000000001");
		readonly string _url;

		public ServerTests(ServerFixture server) => _url = server.Url;

		/// <summary>
		/// Uses a new MemberHttpClient per call, so no client state carries between sign-ins.
		/// </summary>
		Task<MemberAuthResponseBase<User, Directory>> SignIn(string email, string password) =>
			new MemberHttpClient(_url).Authorize<User, Directory>(new MembershipAuthRequest { Email = email, Password = password });

		[Fact]
		public async Task SignInChecksTheStoredPassword()
		{
			// The address is given in mixed case yet signs in, and GetUser below returns the
			// stored lower-case form, so email matching ignores case.
			var ok = await SignIn("Agent@Example.com", "agent123");
			Assert.Equal(ApiResonseCode.OK, ok.ResponseCode);
			Assert.Equal(Firm, ok.UserCB.FirmGuid);
			Assert.Equal("J", ok.User.HighestVolume);

			Assert.Equal(ApiResonseCode.AuthFailure, (await SignIn("agent@example.com", "wrong")).ResponseCode);
			// Empty credentials give AuthFailure as a response code, not an exception.
			Assert.Equal(ApiResonseCode.AuthFailure, (await SignIn("", "")).ResponseCode);

			var user = await new MemberHttpClient(_url).GetUser<User>(new UserRequest { UserId = Agent });
			Assert.Equal("agent@example.com", user.User.Email);
		}

		[Fact]
		public async Task CreatedAccountExistsAndOwnsNoVolume()
		{
			var client = new MemberHttpClient(_url);
			const string email = "new+one@example.com";
			// Besides the flag, EmailExists returns the user types; the AGENT entry from that list
			// fills the create request.
			var before = await client.EmailExists<UserType>(email);
			Assert.False(before.EmailExists);
			var type = before.Items.Single(t => t.Tag == "AGENT");

			var request = new CreateAccountRequest { Email = email, Password = "pw1", FirstName = "New", LastName = "One", UserType = type, UserId = Agent };
			var created = await client.CreateAccount<GenericUser>(request);
			Assert.Equal(ApiResonseCode.OK, created.ResponseCode);
			Assert.Empty(created.User.Volumes);
			Assert.True((await client.EmailExists<UserType>(email)).EmailExists);
			// A second create with the same email is refused with Error.
			Assert.Equal(ApiResonseCode.Error, (await client.CreateAccount<GenericUser>(request)).ResponseCode);

			Assert.Equal(ApiResonseCode.OK, (await client.RecoverPassword(new CmsMembershipRequest { Email = email })).ResponseCode);
			// Recovery for an email with no account reports AuthFailure, while a known email gives
			// OK.
			Assert.Equal(ApiResonseCode.AuthFailure, (await client.RecoverPassword(new CmsMembershipRequest { Email = "nobody@example.com" })).ResponseCode);
		}

		[Fact]
		public async Task StaffSupplyGivesAVolumeToANewUser()
		{
			var staff = new OfficeStaffHttpClient(_url);
			var init = await staff.SupplyEBook_Initialize(new SupplyEBookRequest { UserId = Staff, ListingId = Firm });
			Assert.Equal(ApiResonseCode.OK, init.ResponseCode);
			Assert.Equal("Lee Funeral Home", init.Listing.CardName);
			Assert.Equal("J", init.VolumesInCompany.Single().Volume);
			Assert.Contains(init.UsersInCompany, u => u.RowId == Agent);
			// The same call made as Agent is refused, so only some users may supply.
			Assert.Equal(ApiResonseCode.AuthFailure, (await staff.SupplyEBook_Initialize(new SupplyEBookRequest { UserId = Agent, ListingId = Firm })).ResponseCode);

			var save = new SupplyEBookSaveRequest { UserId = Staff, ListingId = Firm, EBookUserId = Guid.NewGuid(), Email = "supplied@example.com", FirstName = "Sue" };
			save.Volumes.Add(new UserVolume { Volume = "J", Quantity = 2, IsInUse = true });
			var saved = await staff.SupplyEBook_Save(save);
			Assert.Equal(SupplyEBookResults.OK, saved.Result);
			// Save creates the user, but it cannot sign in until Verify sets its password.
			Assert.Equal(ApiResonseCode.AuthFailure, (await SignIn("supplied@example.com", "pw2")).ResponseCode);

			// NewUserId from the save result links the verify call to the user just created.
			var verify = await staff.SupplyEBook_Verify(new SupplyEBookVerifyRequest { UserId = Staff, NewUserId = saved.NewUserId, Password = "pw2" });
			Assert.Equal(ApiResonseCode.OK, verify.ResponseCode);
			var signedIn = await SignIn("supplied@example.com", "pw2");
			Assert.Equal(Firm, signedIn.UserCB.FirmGuid);
			Assert.Equal("J", signedIn.User.HighestVolume);

			save.Email = "staff@example.com";
			save.EBookUserId = Guid.NewGuid();
			// With CheckFirmId set, supplying to the existing staff account's email reports
			// DifferentFirm instead of saving.
			save.CheckFirmId = true;
			Assert.Equal(SupplyEBookResults.DifferentFirm, (await staff.SupplyEBook_Save(save)).Result);
		}

		[Fact]
		public async Task InvoicePrintNeedsADestination()
		{
			var invoice = new Header { InvoiceNumber = "1001", CompanyName = "Capitol Chapel" };
			invoice.LineItems.Add(new LineItem { Description = "Listing", Amount = 50, Quantity = 2 });
			var client = new InvoiceHttpClient(_url);
			var printed = await client.Print(new InvoicePrintRequest { UserId = Agent, InvoiceToPrint = invoice, DestinationEmail = "billing@example.com" });
			Assert.Equal(ApiResonseCode.OK, printed.ResponseCode);
			// Amount 50 × Quantity 2 gives 100, shown with two decimals in the message.
			Assert.Contains("Balance due 100.00", printed.Message);

			// Without DestinationEmail the print fails, and the error message mentions the email.
			var failed = await client.Print(new InvoicePrintRequest { UserId = Agent, InvoiceToPrint = invoice });
			Assert.Equal(ApiResonseCode.Error, failed.ResponseCode);
			Assert.Contains("email", failed.Error.Message);
		}

		[Fact]
		public async Task CmsTextAndFormSubmit()
		{
			var text = await new CmsTextHttpClient(_url).GetText(new CmsTextRequest { TextTag = "ABOUT" });
			Assert.Contains("e-BOOK", text.Text.Html);

			var forms = new CmsFormHttpClient(_url);
			var form = (await forms.GetForm(new CmsFormRequest { FormTag = "CONTACT" })).Form;
			// A NewerThan of now gives NoOp, because the form has not changed since then.
			Assert.Equal(ApiResonseCode.NoOp, (await forms.GetForm(new CmsFormRequest { FormTag = "CONTACT", NewerThan = DateTime.UtcNow })).ResponseCode);

			var submit = new CmsFormSubmitRequest { FormGuid = form.FormGuid };
			// Values are set by field number; with only field 2 filled, the refusal names Email,
			// and once field 1 holds an address the submit returns a positive id.
			submit[2] = "hello";
			var refused = await forms.SubmitForm(submit);
			Assert.Equal(ApiResonseCode.Error, refused.ResponseCode);
			Assert.Contains("Email", refused.Error.Message);
			submit[1] = "me@example.com";
			Assert.True((await forms.SubmitForm(submit)).SubmitID > 0);

			var templates = new CmsTemplateHttpClient(_url);
			var merged = await templates.Merge(new CmsTemplateRequest { TemplateTag = "PWDRESET" });
			Assert.Equal(ApiResonseCode.OK, merged.ResponseCode);
			// Merging the PWDRESET template works, but deleting it is refused.
			Assert.Equal(ApiResonseCode.Error, (await templates.Delete(new CmsTemplateRequest { TemplateTag = "PWDRESET" })).ResponseCode);
		}

		[Fact]
		public async Task GeocodeAnswersFromThePlaces()
		{
			// ToServer swaps MapQuest's host for the local server, so the real client code runs
			// against the server's stored places.
			var client = new MapQuestClient("KEY", new HttpClient(new ToServer(new Uri(_url))));
			var found = await client.GeoCodeAddressAsync("1 Main St, Springfield, IL 62701");
			Assert.Equal(39.7817, found.Results[0].Locations.Single().Location.Latitude);
			// An address the server cannot match still gives one result, with an empty Locations
			// list.
			Assert.Empty((await client.GeoCodeAddressAsync("Nowhere")).Results[0].Locations);
		}

		[Fact]
		public async Task ReplicatorPullsItsChannelsAndPushesLocalChanges()
		{
			const string city = "City~60000000-0000-0000-0000-000000000001";
			// A new temp folder on each run gives an empty local database.
			using var db = new Database("ebook", new DatabaseConfiguration { Directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) });
			// Runs one replication and waits for it to stop; WaitAsync throws TimeoutException if
			// the replicator has not stopped within 20 seconds.
			async Task<ReplicatorStatus> Run(ReplicatorType type, string password = "<SYNC_GATEWAY_PASSWORD>")
			{
				// The replicator needs a ws: URL, and the database name ebookj is added as the
				// last path segment.
				var config = new ReplicatorConfiguration(db, new URLEndpoint(new Uri(_url.Replace("http:", "ws:") + "ebookj")))
				{
					ReplicatorType = type, Channels = new[] { "data" }, Authenticator = new BasicAuthenticator("elravan-sync", password)
				};
				var stopped = new TaskCompletionSource<ReplicatorStatus>();
				var replicator = new Replicator(config);
				// The listener is added before Start so the Stopped change cannot be missed;
				// TrySetResult keeps a repeated Stopped event from throwing.
				replicator.AddChangeListener((s, e) => { if (e.Status.Activity == ReplicatorActivityLevel.Stopped) stopped.TrySetResult(e.Status); });
				replicator.Start();
				return await stopped.Task.WaitAsync(TimeSpan.FromSeconds(20));
			}

			// A wrong password ends the run with an Error on the status rather than throwing.
			Assert.NotNull((await Run(ReplicatorType.Pull, "wrong")).Error);
			Assert.Null((await Run(ReplicatorType.Pull)).Error);
			Assert.Equal("Springfield", db.GetDocument(city).GetString("Name"));
			// Only the "data" channel is asked for, and this document is expected to stay on the
			// server.
			Assert.Null(db.GetDocument("DirectoryAd~30000000-0000-0000-0000-000000000001"));

			var changed = db.GetDocument(city).ToMutable();
			changed.SetInt("Population", 115000);
			db.Save(changed);
			// After the push, the document is read back over the server's REST path with Basic
			// auth to confirm the new population arrived.
			Assert.Null((await Run(ReplicatorType.Push)).Error);
			using var http = new HttpClient();
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("elravan-sync:<SYNC_GATEWAY_PASSWORD>")));
			Assert.Equal(115000, (int)JObject.Parse(await http.GetStringAsync(_url + "ebookj/" + city))["Population"]);
		}

		/// <summary>
		/// Sends the client's requests to the server in place of the service's host.
		/// </summary>
		class ToServer : DelegatingHandler
		{
			readonly Uri _server;
			/// <summary>
			/// The inner HttpClientHandler sends the rewritten request over the network to the
			/// loopback server.
			/// </summary>
			public ToServer(Uri server) : base(new HttpClientHandler()) => _server = server;

			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				// Only the path and query are kept, so the scheme, host and port all come from the
				// local server.
				request.RequestUri = new Uri(_server, request.RequestUri.PathAndQuery);
				return base.SendAsync(request, cancellationToken);
			}
		}
	}
}
