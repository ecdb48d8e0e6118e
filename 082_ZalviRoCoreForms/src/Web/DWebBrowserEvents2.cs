using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Core.Forms.Web
{
  /// <summary>
  /// Used as the definition of the ActiveX WebBrowser events (NavigateError).
  /// </summary>
  [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [ComImport, TypeLibType(TypeLibTypeFlags.FHidden)]
  public interface DWebBrowserEvents2
  {
    /// <summary>
    /// DispId 271 is the NavigateError member of the WebBrowser events dispatch interface; setting
    /// cancel to true stops the error page.
    /// </summary>
    [DispId(271)] // NavigateError
    void NavigateError(
      [MarshalAs(UnmanagedType.IDispatch), In] object pDisp,
      [In] ref object URL,
      [In] ref object frame,
      [In] ref object statusCode,
      [In, Out] ref bool cancel);
  }

  /// <summary>
  /// The delegate used to when building the EventHandler of the NavigateError event.
  /// </summary>
  public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
