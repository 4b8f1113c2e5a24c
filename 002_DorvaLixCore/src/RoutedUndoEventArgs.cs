namespace DorvaLix.Core
{
    /// <summary>
    /// UndoEventHandler delegate.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void UndoEventHandler( object sender, UndoEventArgs e );
}
