/*
 * A carousel item whose Items list is created with this carousel as its owner.
 */
namespace DorvaLix.CMS.API.Data
{
	public class CmsCarousel : CmsDataItem
	{
		public CmsCarousel()
		{
			Items = new CmsDataItemList<CmsCarouselItem, CmsCarousel>(this);
		}

		public CmsDataItemList<CmsCarouselItem, CmsCarousel> Items { get; }
	}
}
