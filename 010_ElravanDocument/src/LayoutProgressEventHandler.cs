/*
 * Signature for handlers receiving layout progress reports.
 */
namespace Elravan.Document
{
    public delegate void LayoutProgressEventHandler(object sender, LayoutProgressEventArgs args);

}
