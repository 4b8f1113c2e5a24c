/*
 * Typed value list that passes its owning category to the base list.
 */
namespace DorvaLix.CMS.API.Data
{
	public class CmsValueList : CmsDataItemList<CmsValue, CmsValueCategory>
	{
		public CmsValueList(CmsValueCategory owner) : base (owner)
		{
		}
	}
}
