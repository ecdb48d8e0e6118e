namespace ZalviRo.dordelix.Gui.ListViewEx
{
  /// <summary>
	/// Is used to be informed that the ListViewItem has been finished. Allows to change the result of the editing.
  /// </summary>
	public class AfterSubItemEndEditingEventArgs
  {
    /// <summary>
    /// Wraps the finished editing arguments. Handlers of a later event see the same instance, with
    /// any DisplayText or Cancel changes already made.
    /// </summary>
    public SubItemEndEditingEventArgs _subItemEndEditingEventArgs { get; set; }

    public AfterSubItemEndEditingEventArgs(SubItemEndEditingEventArgs e)
    {
      this._subItemEndEditingEventArgs = e;
    }
  }
}
