namespace ZalviRo.dordelix.Gui.Misc
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A native window handle handed in by a host (e.g. to a driver's EditConfiguration), as the
    /// IWin32Window that a form takes as its owner.
    /// </summary>
    public class HWNDWrapper : IWin32Window
    {
        public HWNDWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
