namespace ZalviRo.dordelix.Gui.ListViewEx
{
  /// <summary>
	/// Is used to be informed that the ListViewItem has been finished. Allows to change the result of the editing.
  /// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs 
	{
    /// <summary>
    /// Both defaults are overwritten by the constructor. They matter only to code that reads the
    /// fields before then.
    /// </summary>
    private string _text = string.Empty;
    private bool _cancel = true;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="item">The edited item.</param>
    /// <param name="subItem">The index of the edited subitem.</param>
    /// <param name="display">The new text of the subitem to be displayed after the editing.</param>
    /// <param name="cancel">Wether the changing of the value was cancled by the user or not.</param>
    /// <param name="oldText">The text of the subitem before the editing.</param>
    public SubItemEndEditingEventArgs(System.Windows.Forms.ListViewItem item, int subItem, string display, bool cancel, string oldText) : base(item, subItem) 
    {
      this._text = display;
      this._cancel = cancel;
      OldText = oldText;
    }

    /// <summary>
    /// Kept apart from DisplayText so a handler can compare the text before and after editing, or
    /// restore the old one.
    /// </summary>
    public string OldText { get; set; }

    /// <summary>
    /// Returns the text of the subItem when editing is complete.
    /// </summary>
    public string DisplayText
    {
      get {return _text;}
      set {_text = value;}
    }

    /// <summary>
    /// Throw away changes?
    /// </summary>
    public bool Cancel
    {
      get {return _cancel;}
      set {_cancel = value;}
    }
	}
}
