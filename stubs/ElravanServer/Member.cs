// Stand-in for the web API's member controller (008 MemberHttpClient, 001 CmsMembershipHttpClient):
// sign-in checks the users of the store, whose passwords are kept as 009's User keeps them.
using System;
using System.Linq;
using DorvaLix.Core;
using Newtonsoft.Json.Linq;

namespace ElravanServer
{
	public static class Member
	{
		const int CompanyAdmin = 1;

		public static JObject Handle(Store store, string method, JObject r)
		{
			switch (method)
			{
				case "authorizerb": return Authorize(store, r, true);
				case "authorize": return Authorize(store, r, false);
				case "getuser":
					return new JObject { ["User"] = UserById(store, r.Guid("UserId")).Copy() };
				case "myads":
					{
						var user = UserById(store, r.Guid("UserId"));
						var firm = (string)user.Body["FirmGuid"];
						var volume = r.Str("Volume");
						// Each listing carries its ad's image (AdImage, base64) for proofing.
						var ads = store.EBooks.Select(db => (db, d: db.Get($"Directory~{firm}")))
							.Where(x => x.d != null && (string.IsNullOrEmpty(volume) || (string)x.d.Body["Volume"] == volume))
							.Select(x =>
							{
								var listing = x.d.Copy();
								var ad = x.db.Get($"DirectoryAd~{firm}")?.Body;
								listing["AdImage"] = (ad?["_attachments"]?["blob_/Image"] ?? ad?["Image"])?["data"]?.DeepClone();
								return listing;
							});
						return new JObject { ["Items"] = new JArray(ads) };
					}
				case "exists":
					{
						var types = store.Core.OfType("UserType")
							.Where(t => (string)t.Body["Tag"] != "STAFF" && (((int?)t.Body["Options"] ?? 0) & Staff.IsAdmin) == 0)
							.Select(t => t.Copy());
						return new JObject { ["EmailExists"] = FindUser(store, r.Str("Email")) != null, ["Items"] = new JArray(types) };
					}
				case "check":
					{
						var email = r.Str("Email");
						var name = r.Str("Username");
						if (string.IsNullOrWhiteSpace(email) && string.IsNullOrWhiteSpace(name))
							return new JObject { ["ResponseCode"] = Codes.NoOp };
						var taken = (email != null && FindUser(store, email) != null) ||
							(name != null && store.Core.OfType("User").Any(u => string.Equals((string)u.Body["UserName"], name, StringComparison.OrdinalIgnoreCase)));
						return new JObject { ["ResponseCode"] = taken ? Codes.OK : Codes.AuthFailure };
					}
				case "recover":
					{
						var user = FindUser(store, r.Str("Email"));
						if (user == null)
							throw new ApiFault(Codes.AuthFailure, "No account uses the email " + r.Str("Email") + ".");
						store.Mail(null, (string)user.Body["Email"], "Password reset (PWDRESET)",
							$"A password reset was asked for {user.Body["Email"]}. Follow the link sent to reset it.");
						return new JObject();
					}
				case "create": return Create(store, r);
			}
			return null;
		}

		static JObject Authorize(Store store, JObject r, bool full)
		{
			var email = r.Str("Email") ?? r.Str("Username");
			var password = r.Str("Password");
			if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
				throw new ApiFault(Codes.AuthFailure, "Please enter your email and password.");
			var user = FindUser(store, email);
			if (!CheckPassword(user, password))
				throw new ApiFault(Codes.AuthFailure, "The email or password is not correct.");
			var u = user.Body;
			if ((bool?)u["IsLockedOut"] == true || (bool?)u["IsApproved"] == false)
				throw new ApiFault(Codes.AuthFailure, "This account is not active. Please contact the office.");

			var now = DateTimeOffset.UtcNow;
			var body = user.Copy();
			body["LastLoginDate"] = now;
			store.Core.Put(user.Id, body);

			var answer = new JObject
			{
				["UserId"] = u["RowId"],
				["Username"] = u["UserName"] ?? u["Email"],
				["Roles"] = u["Roles"]?.DeepClone() ?? new JArray()
			};
			if (!full)
				return answer;
			answer["User"] = new JObject
			{
				["UserId"] = u["RowId"], ["Email"] = u["Email"], ["FirstName"] = u["FirstName"], ["LastName"] = u["LastName"],
				["CompanyName"] = u["CompanyName"], ["ListingId"] = u["FirmGuid"], ["WorkPhone"] = u["WorkPhone"],
				["IsApproved"] = u["IsApproved"], ["IsCompanyAdmin"] = (((int?)u["Options"] ?? 0) & CompanyAdmin) != 0,
				["AuthenticatedOn"] = now.UtcDateTime,
				["Volumes"] = new JArray((u["Volumes"] ?? new JArray()).Select(v => new JObject { ["UserId"] = u["RowId"], ["Volume"] = v["Volume"], ["Quantity"] = v["Quantity"] }))
			};
			answer["UserCB"] = store.Core.Get(user.Id).Copy();
			if (r.Bool("IncludeListing"))
				answer["Listing"] = Staff.FindListing(store, Guid.TryParse((string)u["FirmGuid"], out var firm) ? firm : Guid.Empty)?.Copy();
			return answer;
		}

		/// <summary>
		/// A new user with the request's details; it owns no volume until the office supplies one.
		/// </summary>
		static JObject Create(Store store, JObject r)
		{
			var email = r.Str("Email")?.Trim();
			if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(r.Str("Password")))
				throw new ApiFault(Codes.Error, "An email and a password are required.");
			if (FindUser(store, email) != null)
				throw new ApiFault(Codes.Error, "The email " + email + " is already in our system.");
			var userType = (r.GetValue("UserType", StringComparison.OrdinalIgnoreCase) as JObject)?.Guid("RowId") ?? Guid.Empty;
			if (store.Core.Get($"UserType~{userType}") == null)
				throw new ApiFault(Codes.Error, "Please choose what kind of account this is.");
			var firm = r.Guid("FirmGuid");
			var id = Guid.NewGuid();
			var user = new JObject
			{
				["Type"] = "User", ["RowId"] = id, ["CreateDate"] = DateTimeOffset.UtcNow, ["CreateUserId"] = r.Guid("UserId"),
				["Email"] = email, ["UserName"] = email, ["UserTypeId"] = userType, ["FirmGuid"] = firm == Guid.Empty ? Guid.NewGuid() : firm,
				["FirstName"] = r.Str("FirstName"), ["LastName"] = r.Str("LastName"), ["Title"] = r.Str("JobTitle"),
				["WorkPhone"] = r.Str("PhoneNumber"), ["CompanyName"] = r.Str("CompanyName"), ["Address1"] = r.Str("StreetAddress"),
				["CityName"] = r.Str("City"), ["State"] = r.Str("State"), ["PostalCode"] = r.Str("PostalCode"),
				["VerificationType"] = int.TryParse(r.Str("VerificationType"), out var vt) ? vt : 1,
				["Options"] = 12, ["IsApproved"] = true, ["IsLockedOut"] = false,
				["Password"] = Encrypt.EncryptString(r.Str("Password")), ["Volumes"] = new JArray(), ["Roles"] = new JArray()
			};
			user["channels"] = new JArray(Channel(id), Channel(Guid.Parse((string)user["FirmGuid"])));
			var saved = store.Core.Put($"User~{id}", user);
			if (!string.IsNullOrWhiteSpace(r.Str("AdminEmail")))
				store.Mail(null, r.Str("AdminEmail"), "New account (USRVERIFY)", $"{email} created an account for {r.Str("CompanyName")}.");
			return new JObject { ["User"] = Staff.WithoutPassword(saved) };
		}

		public static string Channel(Guid id) => id.ToString().Replace('-', '_');

		public static StoredDoc FindUser(Store store, string email) =>
			string.IsNullOrWhiteSpace(email) ? null :
			store.Core.OfType("User").FirstOrDefault(u => string.Equals((string)u.Body["Email"], email.Trim(), StringComparison.OrdinalIgnoreCase));

		public static StoredDoc UserById(Store store, Guid id) =>
			store.Core.Get($"User~{id}") ?? throw new ApiFault(Codes.Error, "No user has the id " + id + ".");

		/// <summary>
		/// The password is compared with the one the user's document keeps encrypted; a user whose
		/// password was never set cannot sign in.
		/// </summary>
		public static bool CheckPassword(StoredDoc user, string password)
		{
			var kept = (string)user?.Body["Password"];
			if (string.IsNullOrEmpty(kept) || string.IsNullOrEmpty(password))
				return false;
			try { return Encrypt.DecryptString(kept) == password; }
			catch (Exception) { return false; }
		}
	}
}
