// One call to each library entry point the app does not reach: the CMS clients of 001, MapQuest
// geocoding of 005 and the Mapper of 004, against the stand-in server whose address is given.
// Run: dotnet run --project examples/LibraryCalls -- http://127.0.0.1:5080
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.CMS.API;
using DorvaLix.CMS.API.Data;
using DorvaLix.CMS.API.ServiceLayer;
using DorvaLix.Core;
using DorvaLix.Document.Processing;
using DorvaLix.MapQuest;

namespace LibraryCalls
{
	/// <summary>
	/// Makes each call once in a fixed order and prints one line per call; later steps reuse
	/// earlier results (the form's GUID and fields, the saved template's UniqueID), so moving a
	/// step ahead of the one it reads from changes what it sends.
	/// </summary>
	public static class Program
	{
		public static async Task Main(string[] args)
		{
			var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";

			var carousel = await new CmsCarouselHttpClient(url).GetCarousel(new CmsCarouselRequest { Tag = "HOME" });
			Show("carousel HOME", carousel, string.Join(", ", carousel.Items.Select(i => i.Title)));

			var forms = new CmsFormHttpClient(url);
			var form = await forms.GetForm(new CmsFormRequest { FormTag = "CONTACT" });
			Show("form CONTACT", form, form.Form?.FormTitle + ": " + string.Join(", ", form.Form?.Fields.Select(f => f.Caption) ?? new string[0]));
			// A form that did not load gives Guid.Empty here instead of throwing, and the submit
			// still goes out.
			var submit = new CmsFormSubmitRequest { FormGuid = form.Form?.FormGuid ?? Guid.Empty, SubmitDate = DateTime.UtcNow };
			// The mapping at the end reads these values back by each form field's UniqueID, so
			// they reach the Contact only if the form's fields carry the ids 1 and 2.
			submit[1] = "ann@example.com";
			submit[2] = "Please send volume J.";
			var submitted = await forms.SubmitForm(submit);
			Show("form submit", submitted, "SubmitID " + submitted.SubmitID);

			var library = await new CmsLibraryHttpClient(url).GetItems(new CmsLibraryRequest { LibraryKey = "DOCS" });
			Show("library DOCS", library, library.Library?.LibraryName + ": " + string.Join(", ", library.Items.Select(i => i.Title)));

			var templates = new CmsTemplateHttpClient(url);
			var list = await templates.ListTemplates(new CmsTemplateRequest());
			Show("template list", list, string.Join(", ", list.Items.Select(t => t.TemplateTag)));
			var got = await templates.GetTemplate(new CmsTemplateRequest { TemplateTag = "PWDRESET" });
			Show("template get", got, got.Template?.EmailSubject);
			var welcome = new CmsTemplate { TemplateTag = "WELCOME", TemplateName = "Welcome", EmailSubject = "Welcome, [FirstName]", EmailBody = "Your e-BOOK is ready." };
			// The placeholder is built with its owning template and added to that template's list;
			// its PlaceholderText is the same [FirstName] token used in the subject.
			welcome.Placeholders.Add(new CmsTemplatePlaceholder(welcome) { PlaceholderName = "FirstName", PlaceholderText = "[FirstName]" });
			var saved = await templates.SaveTemplate(new CmsTemplateRequest { Template = welcome });
			Show("template save", saved, "UniqueID " + saved.Template?.UniqueID);
			// An untagged template that only carries placeholder values by name; both merge calls
			// below reuse it and name the stored template separately through TemplateTag.
			var values = new CmsTemplate();
			values.Placeholders.Add(new CmsTemplatePlaceholder(values) { PlaceholderName = "Email", Value = "ann@example.com" });
			values.Placeholders.Add(new CmsTemplatePlaceholder(values) { PlaceholderName = "FirstName", Value = "Ann" });
			var merged = await templates.Merge(new CmsTemplateRequest { TemplateTag = "PWDRESET", Template = values });
			Show("template merge", merged, merged.Template?.EmailSubject + " / " + merged.Template?.EmailBody);
			var sent = await templates.MergeAndSend(new CmsTemplateRequest { TemplateTag = "WELCOME", Template = values, EmailTo = "ann@example.com", EmailFrom = "office@example.com" });
			Show("template merge and send", sent, sent.Template?.EmailSubject);
			// Removes the template saved above by the UniqueID the server gave it; when the save
			// returned no template this sends a null id.
			var deleted = await templates.Delete(new CmsTemplateRequest { TemplateId = saved.Template?.UniqueID });
			Show("template delete", deleted, "left: " + string.Join(", ", deleted.Items.Select(t => t.TemplateTag)));

			var text = await new CmsTextHttpClient(url).GetText(new CmsTextRequest { TextTag = "ABOUT" });
			Show("text ABOUT", text, text.Text?.Html);

			// The value client has no default controller.
			var category = await new CmsValueHttpClient(url, "CmsValue").GetCategory(new CmsValueRequest { CategoryKey = "STATES" });
			Show("value category STATES", category, category.Category?.CategoryName + ": " + string.Join(", ", category.Category?.Values.Select(v => v.ValueTag + " " + v.ValueName) ?? new string[0]));

			var members = new CmsMembershipHttpClient(url);
			var auth = await members.Authorize(new CmsMembershipAuthRequest { Email = "agent@example.com", Password = "agent123" });
			Show("membership authorize", auth, auth.Username + " " + auth.UserId);
			Console.WriteLine("membership check agent@example.com: taken = " + await members.CheckUsernameOrEmail(null, "agent@example.com"));

			// ServiceUrl is static, so it applies to every MapQuestClient, not just the one below;
			// the trailing slash is trimmed here while the CMS clients get the address as given.
			MapQuestClient.ServiceUrl = url.TrimEnd('/');
			var geo = await new MapQuestClient("EXAMPLE-KEY").GeoCodeAddressAsync("1 Main St, Springfield, IL 62701");
			// The null-conditional steps turn an empty result or location list into 'not found'
			// rather than an exception.
			var at = geo.Results.FirstOrDefault()?.Locations.FirstOrDefault()?.Location;
			Console.WriteLine("geocode: " + (at == null ? "not found" : $"{at.Latitude}, {at.Longitude}"));

			// The submitted form's fields, by caption, mapped onto a Contact's importable properties.
			var source = new NamedDataCollection();
			// With no form loaded the source list stays empty and nothing is mapped; the field's
			// UniqueID becomes the item's Index, which is the key used later to read the submitted
			// value.
			foreach (var field in form.Form?.Fields ?? Enumerable.Empty<CmsFormField>())
				source.Add(new NamedDataItem { Index = field.UniqueID, Name = field.Caption });
			var destination = new TypedDataCollection();
			destination.LoadImportableProperties(typeof(Contact));
			// The constructor only assigns the two lists; MappingList is read only after MapByName
			// has run.
			var mapper = new ContactMapper(source, destination);
			mapper.MapByName();
			var contact = new Contact();
			// Each pair's Destination is cast to TypedDataItem and its Property set on the Contact
			// by reflection, with the value the submit request holds under the source field's id;
			// a destination of any other item type fails the cast.
			foreach (var mapping in mapper.MappingList)
				((TypedDataItem)mapping.Destination).Property.SetValue(contact, submit[mapping.Source.Index]);
			Console.WriteLine($"mapper: {string.Join(", ", mapper.MappingList.Select(m => m.Name))} -> Contact {{ Email = {contact.Email}, Text = {contact.Text} }}");
		}

		/// <summary>
		/// The caller always builds the result text, but it is printed only for an OK code;
		/// otherwise the response's Message is printed in its place.
		/// </summary>
		static void Show(string call, ApiResponse response, string result) =>
			Console.WriteLine($"{call}: {response.ResponseCode}" + (response.ResponseCode == ApiResonseCode.OK ? " " + result : " " + response.Message));
	}

	/// <summary>
	/// The Importable attributes mark these two properties for LoadImportableProperties, which
	/// fills the mapper's destination list from typeof(Contact).
	/// </summary>
	public class Contact
	{
		[Importable]
		public string Email { get; set; }

		[Importable("Message")]
		public string Text { get; set; }
	}

	public class ContactMapper : Mapper<NamedDataItem, TypedDataItem>
	{
		public ContactMapper(NamedDataCollection source, TypedDataCollection destination)
		{
			SourceList = source;
			DestinationList = destination;
		}
	}
}
