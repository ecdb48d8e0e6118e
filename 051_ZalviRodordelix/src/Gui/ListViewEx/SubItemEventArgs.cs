namespace ZalviRo.dordelix.Gui.ListViewEx
{
  /// <summary>
  /// Contains userinteraction with SubItems.
  /// </summary>
	public class SubItemEventArgs : System.EventArgs 
	{
    private System.Windows.Forms.ListViewItem _item;
    /// <summary>
    /// Stays -1 only if the constructor is bypassed. The constructor always sets it from its
    /// argument.
    /// </summary>
    private int _subItemIndex = -1;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="item">The clicked ListViewItem.</param>
    /// <param name="subItem">The index of the SubItem.</param>
    public SubItemEventArgs(System.Windows.Forms.ListViewItem item, int subItem) 
    {
      _subItemIndex = subItem;
      _item = item;
    }

    /// <summary>
    /// Returns the index of the affected SubItem.
    /// </summary>
    public int SubItem
    {
      get {return _subItemIndex;}
    }

    /// <summary>
    /// Returns the affected ListViewItem.
    /// </summary>
    public System.Windows.Forms.ListViewItem Item
    {
      get {return _item;}
    }
	}
}
