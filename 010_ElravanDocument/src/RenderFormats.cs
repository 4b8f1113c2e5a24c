/*
 * Output formats a document can be rendered to.
 */
namespace Elravan.Document
{
	public enum RenderFormats
	{
		PDF,
		Html
	}
}
