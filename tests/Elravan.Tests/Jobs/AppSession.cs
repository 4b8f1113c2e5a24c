using System.IO;
using Elravan.Tests.Server;
using FormsPlatform;
using Xunit;

namespace Elravan.Tests.Jobs
{
    /// <summary>
    /// The app as the host runs it: started on the phone stand-in in a new data folder, against the
    /// stand-in server of the test class, driven by typed touches. The test classes of this folder share it;
    /// they run in the "Phone" collection with an IClassFixture&lt;ServerFixture&gt;.
    /// </summary>
    public static class AppSession
    {
        public const string Agent = "agent@example.com", AgentPassword = "agent123";
        public const string Staff = "staff@example.com", StaffPassword = "staff123";

        /// <summary>Starts the app on a new phone and waits for its first screen.</summary>
        public static Mobile.App Start(ServerFixture server, string data = null)
        {
            ElravanMobileHost.Program.Prepare(data ?? Directory.CreateTempSubdirectory("phone").FullName, server.Url);
            var app = new Mobile.App();
            app.SendStart();
            Settle();
            return app;
        }

        /// <summary>Starts the app and signs in through the sign-in page, as a user types it.</summary>
        public static Mobile.App SignIn(ServerFixture server, string email = Agent, string password = AgentPassword)
        {
            var app = Start(server);
            Type("enter your email address", email);
            Type("enter your password", password);
            Tap("Sign In");
            return app;
        }

        public static void Tap(string text)
        {
            Assert.True(Screen.Tap(text), "nothing to tap: " + text + "\n" + Screen.Text());
            Settle();
        }

        public static void Type(string field, string text)
        {
            Assert.True(Screen.Type(field, text), "no field: " + field + "\n" + Screen.Text());
            Settle();
        }

        public static string Settle()
        {
            Phone.Settle(500, 20000);
            return Screen.Text();
        }
    }
}
