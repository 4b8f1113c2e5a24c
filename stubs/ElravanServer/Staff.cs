// Stand-in for the web API's office-staff controller (008 OfficeStaffHttpClient: supplying an
// e-book to a firm's user, account details) and the invoices controller (InvoiceHttpClient.Print).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DorvaLix.Core;
using Newtonsoft.Json.Linq;

namespace ElravanServer
{
	public static class Staff
	{
		public const int IsAdmin = 262144;

		public static JObject Handle(Store store, string method, JObject r)
		{
			if (method is not ("supply_init" or "supply_save" or "supply_verify" or "account_details" or "supply_provision"))
				return null;
			// Only office staff (user type STAFF) and administrators may use these routes.
			var staff = store.Core.Get($"User~{r.Guid("UserId")}");
			var type = staff == null ? null : store.Core.Get($"UserType~{staff.Body["UserTypeId"]}");
			if (type == null || ((string)type.Body["Tag"] != "STAFF" && (((int?)type.Body["Options"] ?? 0) & IsAdmin) == 0))
				throw new ApiFault(Codes.AuthFailure, "Only office staff may do this.");

			switch (method)
			{
				case "supply_init":
				case "account_details":
					{
						var listingId = r.Guid("ListingId");
						var listing = FindListing(store, listingId) ?? throw new ApiFault(Codes.Error, "No listing has the id " + listingId + ".");
						var volumes = Volumes(store, listingId).ToList();
						var answer = new JObject
						{
							["Listing"] = listing.Copy(),
							["VolumesInCompany"] = new JArray(volumes.Select(v => Described(v.Copy(), volumes))),
							["UsersInCompany"] = new JArray(store.Core.OfType("User").Where(u => (string)u.Body["FirmGuid"] == listingId.ToString()).Select(WithoutPassword))
						};
						if (method == "supply_init")
						{
							answer["Volume"] = volumes.Select(v => (string)v.Body["Volume"]).OrderByDescending(v => v).FirstOrDefault();
							answer["BookQuantity"] = volumes.Sum(v => (int?)v.Body["Quantity"] ?? 0);
						}
						return answer;
					}
				case "supply_save": return SupplySave(store, r);
				case "supply_verify":
					{
						var user = Member.UserById(store, r.Guid("NewUserId"));
						if (string.IsNullOrWhiteSpace(r.Str("Password")))
							throw new ApiFault(Codes.Error, "Please enter a password.");
						var body = user.Copy();
						body["Password"] = Encrypt.EncryptString(r.Str("Password"));
						body["IsApproved"] = true;
						store.Core.Put(user.Id, body);
						return new JObject();
					}
				case "supply_provision": return Provision(store, r);
			}
			return null;
		}

		/// <summary>
		/// Adds or updates the firm's user and sets the volumes the request marks in use; the firm's
		/// volumes bound what may be given.
		/// </summary>
		static JObject SupplySave(Store store, JObject r)
		{
			var listingId = r.Guid("ListingId");
			var email = r.Str("Email")?.Trim();
			if (listingId == Guid.Empty || string.IsNullOrWhiteSpace(email) || FindListing(store, listingId) == null)
				return new JObject { ["ResponseCode"] = Codes.NoOp, ["Result"] = 2, ["Message"] = "The listing and an email are required." };

			var user = store.Core.Get($"User~{r.Guid("EBookUserId")}") ?? Member.FindUser(store, email);
			if (user != null && r.Bool("CheckFirmId") && (string)user.Body["FirmGuid"] != listingId.ToString())
				return new JObject { ["ResponseCode"] = Codes.NoOp, ["Result"] = 1, ["Message"] = $"{email} belongs to another firm." };

			var id = user == null ? (r.Guid("EBookUserId") == Guid.Empty ? Guid.NewGuid() : r.Guid("EBookUserId")) : Guid.Parse((string)user.Body["RowId"]);
			var body = user?.Copy() ?? new JObject
			{
				["Type"] = "User", ["RowId"] = id, ["CreateDate"] = DateTimeOffset.UtcNow, ["CreateUserId"] = r.Guid("UserId"),
				["Email"] = email, ["UserName"] = email, ["UserTypeId"] = AgentType(store), ["IsApproved"] = false, ["IsLockedOut"] = false,
				["Options"] = 12, ["Volumes"] = new JArray(), ["Roles"] = new JArray()
			};
			body["FirmGuid"] = listingId;
			body["FirstName"] = r.Str("FirstName") ?? (string)body["FirstName"];
			body["LastName"] = r.Str("LastName") ?? (string)body["LastName"];
			body["CompanyName"] = r.Str("CompanyName") ?? (string)body["CompanyName"];
			var options = (int?)body["Options"] ?? 0;
			body["Options"] = r.Bool("IsCompanyAdmin") ? options | 1 : options & ~1;
			body["channels"] = new JArray(Member.Channel(id), Member.Channel(listingId));

			var firmVolumes = Volumes(store, listingId).Select(v => (string)v.Body["Volume"]).ToHashSet();
			var kept = (JArray)(body["Volumes"] ?? new JArray());
			foreach (JObject v in r.GetValue("Volumes", StringComparison.OrdinalIgnoreCase) ?? new JArray())
			{
				var name = v.Str("Volume");
				var had = kept.FirstOrDefault(k => (string)k["Volume"] == name);
				if (!v.Bool("IsInUse"))
					had?.Remove();
				else if (!firmVolumes.Contains(name))
					return new JObject { ["ResponseCode"] = Codes.NoOp, ["Result"] = 2, ["Message"] = $"The firm has no volume {name}." };
				else if (had == null)
					kept.Add(new JObject { ["RowId"] = Guid.NewGuid(), ["UserId"] = id, ["Volume"] = name, ["Quantity"] = 1, ["CreateDate"] = DateTimeOffset.UtcNow, ["CreateUserId"] = r.Guid("UserId") });
			}
			body["Volumes"] = kept;
			store.Core.Put($"User~{id}", body);
			store.Mail(null, email, "Your e-BOOK (EBOOK_SIGNUP)", $"An e-BOOK was supplied to {email}.");
			return new JObject { ["Result"] = 0, ["NewUserId"] = id };
		}

		/// <summary>
		/// Updates the firm's listing details and gives the volume to the users to include (and takes
		/// it from the firm's other users).
		/// </summary>
		static JObject Provision(Store store, JObject r)
		{
			var listingId = r.Guid("ListingId");
			var listing = FindListing(store, listingId) ?? throw new ApiFault(Codes.Error, "No listing has the id " + listingId + ".");
			var body = listing.Copy();
			foreach (var (from, to) in new[] { ("CompanyName", "CardName"), ("Address1", "Address1"), ("Address2", "Address2"), ("CityName", "CityName"),
				("StateName", "StateName"), ("PostalCode", "PostalCode"), ("County", "County"), ("CountryName", "CountryName") })
				if (r.Str(from) != null)
					body[to] = r.Str(from);
			store.Databases.Values.First(db => db.Get(listing.Id) == listing).Put(listing.Id, body);

			var volume = r.Str("Volume");
			if (string.IsNullOrWhiteSpace(volume))
				return new JObject();
			var firmVolume = Volumes(store, listingId).FirstOrDefault(v => (string)v.Body["Volume"] == volume)
				?? throw new ApiFault(Codes.Error, $"The firm has no volume {volume}.");
			var include = (r.GetValue("UsersToInclude", StringComparison.OrdinalIgnoreCase) ?? new JArray()).Select(u => ((JObject)u).Guid("RowId")).ToHashSet();
			// The app's rule (008 IVolumeExtensions.UserCount): the firm's books serve Quantity * 2 + 1 users.
			if (include.Count > ((int?)firmVolume.Body["Quantity"] ?? 0) * 2 + 1)
				throw new ApiFault(Codes.Error, $"The firm has {firmVolume.Body["Quantity"]} book(s) of volume {volume}.");
			foreach (var user in store.Core.OfType("User").Where(u => (string)u.Body["FirmGuid"] == listingId.ToString()).ToList())
			{
				var ub = user.Copy();
				var vols = (JArray)(ub["Volumes"] ?? new JArray());
				var had = vols.FirstOrDefault(v => (string)v["Volume"] == volume);
				var id = Guid.Parse((string)ub["RowId"]);
				if (include.Contains(id) == (had != null))
					continue;
				if (had != null)
					had.Remove();
				else
					vols.Add(new JObject { ["RowId"] = Guid.NewGuid(), ["UserId"] = id, ["Volume"] = volume, ["Quantity"] = 1, ["CreateDate"] = DateTimeOffset.UtcNow, ["CreateUserId"] = r.Guid("UserId") });
				ub["Volumes"] = vols;
				store.Core.Put(user.Id, ub);
			}
			return new JObject();
		}

		/// <summary>
		/// The invoice written out as text and mailed to the destination.
		/// </summary>
		public static JObject HandleInvoices(Store store, string method, JObject r)
		{
			if (method != "print")
				return null;
			Member.UserById(store, r.Guid("UserId"));
			var to = r.Str("DestinationEmail");
			var invoice = r.GetValue("InvoiceToPrint", StringComparison.OrdinalIgnoreCase) as JObject;
			if (string.IsNullOrWhiteSpace(to) || invoice == null)
				throw new ApiFault(Codes.Error, "An invoice and an email to send it to are required.");
			var c = CultureInfo.InvariantCulture;
			var sb = new StringBuilder();
			sb.AppendLine($"Invoice {invoice.Str("InvoiceNumber")}  {invoice.Str("InvoiceDate")}");
			sb.AppendLine($"{invoice.Str("CompanyName")}, {invoice.Str("Address1")}, {invoice.Str("CityName")} {invoice.Str("StateName")} {invoice.Str("PostalCode")}");
			double total = 0, paid = 0;
			foreach (JObject line in invoice["LineItems"] ?? new JArray())
			{
				var amount = ((double?)line["Amount"] ?? 0) * ((int?)line["Quantity"] ?? 0);
				total += amount;
				sb.AppendLine(string.Format(c, "{0,-40} {1,4} x {2,10:0.00} = {3,10:0.00}", line.Str("Description"), line["Quantity"], (double?)line["Amount"] ?? 0, amount));
			}
			foreach (JObject payment in invoice["Payments"] ?? new JArray())
			{
				paid += (double?)payment["Amount"] ?? 0;
				sb.AppendLine(string.Format(c, "Payment {0} {1} {2,10:0.00}", payment.Str("PaymentDate"), payment.Str("Reference"), (double?)payment["Amount"] ?? 0));
			}
			sb.AppendLine(string.Format(c, "Total {0:0.00}  Paid {1:0.00}  Balance due {2:0.00}", total, paid, total - paid));
			store.Mail(invoice.Str("ContactEmail"), to, "Invoice " + invoice.Str("InvoiceNumber"), sb.ToString());
			return new JObject { ["Message"] = sb.ToString() };
		}

		public static StoredDoc FindListing(Store store, Guid id) =>
			store.EBooks.OrderByDescending(db => db.Name).Select(db => db.Get($"Directory~{id}")).FirstOrDefault(d => d != null) ?? store.Core.Get($"Directory~{id}");

		static System.Collections.Generic.IEnumerable<StoredDoc> Volumes(Store store, Guid listingId) =>
			store.Core.Docs.Values.Where(d => !d.Deleted && d.Id.StartsWith($"DirectoryVolume~{listingId}~"));

		/// <summary>
		/// A firm's volume as the office-staff answers give it: with its title, book year (volume A is
		/// 2013) and whether it is the firm's most recent.
		/// </summary>
		static JObject Described(JObject volume, System.Collections.Generic.List<StoredDoc> volumes)
		{
			var letter = (string)volume["Volume"];
			var year = 2013 + (letter[0] - 'A');
			volume["Title"] = $"e-RED BOOK {year}";
			volume["BookYear"] = year;
			volume["IsMostRecent"] = letter == volumes.Max(v => (string)v.Body["Volume"]);
			return volume;
		}

		static Guid AgentType(Store store) =>
			store.Core.OfType("UserType").Where(t => (((int?)t.Body["Options"] ?? 0) & 524288) != 0).Select(t => Guid.Parse((string)t.Body["RowId"])).FirstOrDefault();

		public static JObject WithoutPassword(StoredDoc user)
		{
			var u = user.Copy();
			u.Remove("Password");
			return u;
		}
	}
}
