// Stand-in for the CMS web API of part 001 (carousels, forms, libraries, e-mail templates, texts,
// value categories), over the "Cms" part of the data file in the shapes of 001's Data classes.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ElravanServer
{
	public static class Cms
	{
		public static JObject Handle(Store store, string method, JObject r)
		{
			switch (method)
			{
				case "gettext":
					{
						var text = Pick(List(store, "Texts").Where(t => t.Str("TextTag") == r.Str("TextTag")), r)
							?? throw new ApiFault(Codes.Error, "No text has the tag " + r.Str("TextTag") + ".");
						return new JObject { ["Text"] = text.DeepClone() };
					}
				case "getcategory":
					{
						var category = List(store, "ValueCategories").FirstOrDefault(c => c.Str("CategoryKey") == r.Str("CategoryKey"))
							?? throw new ApiFault(Codes.Error, "No category has the key " + r.Str("CategoryKey") + ".");
						return new JObject { ["Category"] = category.DeepClone() };
					}
				case "getcarousel":
					{
						var items = ((store.Cms["Carousels"] as JObject)?[r.Str("Tag") ?? ""] as JArray ?? new JArray())
							.Cast<JObject>().Where(i => Language(i, r)).OrderBy(i => (int?)i["DisplayOrder"] ?? 0).ToList();
						return Page(items, r);
					}
				case "getform":
					{
						var form = Form(store, r.Guid("FormGuid"), r.Str("FormTag"), r);
						// NewerThan comes as UTC ticks: a form not changed since then is not sent again.
						if (long.TryParse(r.Str("NewerThan"), out var ticks))
						{
							var changed = (DateTime?)form["UpdateDate"] ?? (DateTime?)form["CreateDate"];
							if (changed.HasValue && changed.Value.ToUniversalTime().Ticks <= ticks)
								return new JObject { ["ResponseCode"] = Codes.NoOp };
						}
						return new JObject { ["Form"] = form.DeepClone() };
					}
				case "submit":
					{
						var form = Form(store, r.Guid("FormGuid"), null, r);
						var values = r.GetValue("Values", StringComparison.OrdinalIgnoreCase) as JObject ?? new JObject();
						foreach (JObject field in form["Fields"] ?? new JArray())
							if ((bool?)field["IsRequired"] == true && string.IsNullOrWhiteSpace((string)values[(string)field["UniqueID"]]))
								throw new ApiFault(Codes.Error, (string)field["ValidationMessage"] ?? $"{field["Caption"]} is required.");
						var submissions = (JArray)(store.Cms["FormSubmissions"] ??= new JArray());
						var id = submissions.Count + 1;
						submissions.Add(new JObject { ["SubmitID"] = id, ["FormGuid"] = form["FormGuid"], ["SubmitDate"] = r.Str("SubmitDate"), ["UserId"] = r.Guid("UserId"), ["Values"] = values });
						Console.WriteLine($"form {form["FormTag"]} submitted ({id})");
						return new JObject { ["SubmitID"] = id };
					}
				case "getitems":
					{
						var library = List(store, "Libraries").FirstOrDefault(l => ((JObject)l["Library"]).Str("LibraryKey") == r.Str("LibraryKey"))
							?? throw new ApiFault(Codes.Error, "No library has the key " + r.Str("LibraryKey") + ".");
						var items = library["Items"]?.Cast<JObject>() ?? Enumerable.Empty<JObject>();
						if (r.Guid("ItemGuid") != Guid.Empty)
							items = items.Where(i => i.Guid("LibraryItemGuid") == r.Guid("ItemGuid"));
						else if (!r.Bool("IncludeChildItems"))
							items = items.Where(i => i["ParentItemID"] == null || i["ParentItemID"].Type == JTokenType.Null);
						return new JObject { ["Library"] = library["Library"].DeepClone(), ["Items"] = new JArray(items.Where(i => Language(i, r)).OrderBy(i => (int?)i["DisplayOrder"] ?? 0)) };
					}
				case "list":
					return new JObject { ["Items"] = new JArray(List(store, "Templates")) };
				case "get":
					return new JObject { ["Template"] = Template(store, r).DeepClone() };
				case "save":
					{
						var sent = r.GetValue("Template", StringComparison.OrdinalIgnoreCase) as JObject ?? throw new ApiFault(Codes.Error, "No template was sent.");
						var templates = (JArray)(store.Cms["Templates"] ??= new JArray());
						var old = templates.Cast<JObject>().FirstOrDefault(t => ((int?)t["UniqueID"] ?? 0) != 0 && (int?)t["UniqueID"] == (int?)sent["UniqueID"]);
						var saved = (JObject)sent.DeepClone();
						if (old == null)
						{
							saved["UniqueID"] = templates.Select(t => (int?)t["UniqueID"] ?? 0).DefaultIfEmpty(0).Max() + 1;
							if (saved.Guid("RowId") == Guid.Empty)
								saved["RowId"] = Guid.NewGuid();
							templates.Add(saved);
						}
						else
							old.Replace(saved);
						return new JObject { ["Template"] = saved.DeepClone() };
					}
				case "delete":
					{
						var template = Template(store, r);
						if ((bool?)template["IsSystem"] == true)
							throw new ApiFault(Codes.Error, "A system template cannot be deleted.");
						template.Remove();
						return new JObject { ["Items"] = new JArray(List(store, "Templates")) };
					}
				case "merge":
				case "mergeandsend":
					{
						var merged = Merge(Template(store, r), r.GetValue("Template", StringComparison.OrdinalIgnoreCase) as JObject);
						if (method == "mergeandsend")
						{
							if (string.IsNullOrWhiteSpace(r.Str("EmailTo")))
								throw new ApiFault(Codes.Error, "No address to send to.");
							store.Mail(r.Str("EmailFrom"), r.Str("EmailTo"), (string)merged["EmailSubject"], (string)merged["EmailBody"]);
						}
						return new JObject { ["Template"] = merged };
					}
			}
			return null;
		}

		/// <summary>
		/// Each placeholder's text in the subject and body is replaced by the value the request gives
		/// for the placeholder of that name (else the stored value).
		/// </summary>
		static JObject Merge(JObject template, JObject sent)
		{
			var merged = (JObject)template.DeepClone();
			var values = (sent?["Placeholders"] ?? new JArray()).Cast<JObject>().ToDictionary(p => p.Str("PlaceholderName") ?? "", p => p.Str("Value"));
			foreach (JObject p in merged["Placeholders"] ?? new JArray())
			{
				var value = values.TryGetValue(p.Str("PlaceholderName") ?? "", out var v) ? v : p.Str("Value");
				p["Value"] = value;
				var text = p.Str("PlaceholderText");
				if (string.IsNullOrEmpty(text))
					continue;
				foreach (var part in new[] { "EmailSubject", "EmailBody" })
					merged[part] = Regex.Replace(merged.Str(part) ?? "", Regex.Escape(text), (value ?? "").Replace("$", "$$"));
			}
			return merged;
		}

		static JObject Template(Store store, JObject r)
		{
			int.TryParse(r.Str("UniqueID") ?? r.Str("TemplateId"), out var id);
			return List(store, "Templates").FirstOrDefault(t =>
					(id != 0 && (int?)t["UniqueID"] == id) ||
					(r.Guid("TemplateGuid") != Guid.Empty && t.Guid("RowId") == r.Guid("TemplateGuid")) ||
					(!string.IsNullOrEmpty(r.Str("TemplateTag")) && t.Str("TemplateTag") == r.Str("TemplateTag")))
				?? throw new ApiFault(Codes.Error, "No such template.");
		}

		static JObject Form(Store store, Guid guid, string tag, JObject r) =>
			Pick(List(store, "Forms").Where(f => (guid != Guid.Empty && f.Guid("FormGuid") == guid) || (!string.IsNullOrEmpty(tag) && f.Str("FormTag") == tag)), r)
			?? throw new ApiFault(Codes.Error, "No such form.");

		static JObject[] List(Store store, string kind) => (store.Cms[kind] as JArray)?.Cast<JObject>().ToArray() ?? Array.Empty<JObject>();

		static bool Language(JObject item, JObject r) =>
			string.IsNullOrEmpty(r.Str("LanguageCode")) || string.IsNullOrEmpty(item.Str("LanguageCode")) || item.Str("LanguageCode") == r.Str("LanguageCode");

		/// <summary>
		/// The one in the asked language, else the first.
		/// </summary>
		static JObject Pick(System.Collections.Generic.IEnumerable<JObject> found, JObject r) =>
			found.FirstOrDefault(f => f.Str("LanguageCode") == r.Str("LanguageCode")) ?? found.FirstOrDefault();

		static JObject Page(System.Collections.Generic.List<JObject> items, JObject r)
		{
			var size = int.TryParse(r.Str("PageSize"), out var s) && s > 0 ? s : 10;
			int.TryParse(r.Str("PageNumber"), out var page);
			return new JObject
			{
				["Items"] = new JArray(items.Skip(page * size).Take(size)),
				["MoreItems"] = items.Count > (page + 1) * size
			};
		}
	}
}
