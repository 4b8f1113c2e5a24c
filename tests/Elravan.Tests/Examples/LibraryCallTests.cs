/*
 * Calls the CMS HTTP clients against the server fixture's URL and checks what its data returns. It
 * covers a carousel page, library items and a value category, membership authorization and the
 * username-or-email check, and a template that is saved, listed, fetched, merged, sent and
 * deleted. The template steps depend on one another through the ids of the saved template.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.CMS.API;
using DorvaLix.CMS.API.Data;
using DorvaLix.CMS.API.ServiceLayer;
using Elravan.Tests.Server;
using Xunit;

namespace Elravan.Tests.Examples
{
	/// <summary>
	/// The CMS client calls of examples/LibraryCalls the server tests do not make.
	/// </summary>
	public class LibraryCallTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// xUnit creates the ServerFixture once for this class and hands the same instance to each
		/// test, so every test calls one server.
		/// </summary>
		readonly string _url;

		public LibraryCallTests(ServerFixture server) => _url = server.Url;

		[Fact]
		public async Task CarouselPageLibraryItemsAndValueCategory()
		{
			var page = await new CmsCarouselHttpClient(_url).GetCarousel(new CmsCarouselRequest { Tag = "HOME", PageSize = 1 });
			Assert.Equal("Welcome", Assert.Single(page.Items).Title);
			// With PageSize 1 the page holds one item, and MoreItems reports that the tag has
			// more.
			Assert.True(page.MoreItems);

			var libraries = new CmsLibraryHttpClient(_url);
			var library = await libraries.GetItems(new CmsLibraryRequest { LibraryKey = "DOCS" });
			Assert.Equal("Documents", library.Library.LibraryName);
			Assert.Equal("Price list", Assert.Single(library.Items).Title);
			// An item id the library lacks gives an empty list, not an error.
			Assert.Empty((await libraries.GetItems(new CmsLibraryRequest { LibraryKey = "DOCS", ItemGuid = Guid.NewGuid() })).Items);

			var category = await new CmsValueHttpClient(_url, "CmsValue").GetCategory(new CmsValueRequest { CategoryKey = "STATES" });
			Assert.Equal("Illinois", Assert.Single(category.Category.Values).ValueName);
		}

		[Fact]
		public async Task MembershipAuthorizeAndCheck()
		{
			var members = new CmsMembershipHttpClient(_url);
			var auth = await members.Authorize(new CmsMembershipAuthRequest { Email = "agent@example.com", Password = "agent123" });
			Assert.Equal(new Guid("20000000-0000-0000-0000-000000000001"), auth.UserId);
			// A wrong password is reported through ResponseCode rather than thrown.
			Assert.Equal(ApiResonseCode.AuthFailure, (await members.Authorize(new CmsMembershipAuthRequest { Email = "agent@example.com", Password = "x" })).ResponseCode);

			Assert.True(await members.CheckUsernameOrEmail(null, "agent@example.com"));
			Assert.False(await members.CheckUsernameOrEmail("nobody", null));
			// Either argument may be null, but not both. ThrowsAsync<Exception> passes only for
			// exactly that type, not a subclass.
			await Assert.ThrowsAsync<Exception>(() => members.CheckUsernameOrEmail(null, null));
		}

		[Fact]
		public async Task TemplateSavedListedMergedSentAndDeleted()
		{
			var templates = new CmsTemplateHttpClient(_url);
			var template = new CmsTemplate { TemplateTag = "WELCOME", EmailSubject = "Welcome, [FirstName]" };
			template.Placeholders.Add(new CmsTemplatePlaceholder(template) { PlaceholderName = "FirstName", PlaceholderText = "[FirstName]" });
			var saved = (await templates.SaveTemplate(new CmsTemplateRequest { Template = template })).Template;
			Assert.Contains("WELCOME", (await templates.ListTemplates(new CmsTemplateRequest())).Items.Select(t => t.TemplateTag));
			// The template has two ids: GetTemplate looks it up by RowId, while merging and
			// deleting use UniqueID.
			Assert.Equal(saved.UniqueID, (await templates.GetTemplate(new CmsTemplateRequest { TemplateGuid = saved.RowId })).Template.UniqueID);

			var values = new CmsTemplate();
			// This request's template carries only placeholder values, and the stored subject's
			// [FirstName] is replaced by the matching Value.
			values.Placeholders.Add(new CmsTemplatePlaceholder(values) { PlaceholderName = "FirstName", Value = "Ann" });
			var sent = await templates.MergeAndSend(new CmsTemplateRequest { TemplateId = saved.UniqueID, Template = values, EmailTo = "ann@example.com" });
			Assert.Equal("Welcome, Ann", sent.Template.EmailSubject);

			// Delete answers with the templates that remain.
			var left = await templates.Delete(new CmsTemplateRequest { TemplateId = saved.UniqueID });
			Assert.Equal(ApiResonseCode.OK, left.ResponseCode);
			Assert.DoesNotContain("WELCOME", left.Items.Select(t => t.TemplateTag));
		}
	}
}
