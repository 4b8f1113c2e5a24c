/*
 * A carousel entry returned in carousel lists: title, subtitle, image and link URLs, sort order,
 * creation date and language.
 */
using System;
using Newtonsoft.Json;

namespace DorvaLix.CMS.API.Data
{
	public class CmsCarouselItem : CmsDataItem
	{
		public string Title { get; set; }
		public string SubTitle { get; set; }
		public string ImageUrl { get; set; }
		public string NavigateUrl { get; set; }
		public int DisplayOrder { get; set; }
		public DateTime? CreateDate { get; set; }
		public string LanguageCode { get; set; }
	}
}
