/*
 * Declares a COM dual interface that shows an authorization window at a URL, parented to a given
 * window handle, and closes it. An events interface has a single callback, DispId 1, that reports
 * the window closed.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    [ComVisible(true)]
    [Guid("067288AB-B260-4F87-88B3-9E8375AA01C3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICnDOAuthClientWinForms
    {
        void ShowAuthorizeWindow(string authorizeUrl, ICnDOAuthClientWinFormsEvents events, IntPtr hwnd);
        void CloseAuthorizeWindow();
    }

    public interface ICnDOAuthClientWinFormsEvents
    {
        [DispId(1)]
        void OnAuthorizationWindowClosed();
    }
}
