using System;
using System.IO;
using Stubs.CloudStorageService;
using Xunit;
using ZalviRo.OAuth2.Client.TokensManager;
using ZalviRo.OAuth2.Client.WinForms;

namespace Backend.Tests
{
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class SignInWindowTests
    {
        [Fact]
        public void TheSignInWindowOpensOnTheAuthorizePageAndTellsWhenItIsClosed()
        {
            using (var storage = new CloudStorageService(Path.Combine(Path.GetTempPath(), "signin-" + Guid.NewGuid().ToString("N"))))
            using (var host = new System.Windows.Forms.Form()) // the calling program's window (Mono needs one of its own as owner)
            {
                var events = new CnDOAuthClientWinFormsEvents();
                var window = new CnDOAuthClientWinForms();

                window.ShowAuthorizeWindow(storage.GoogleAuthorizeEndpoint + "?client_id=c&redirect_uri=http://127.0.0.1/cb&response_type=code", events, host.Handle);
                window.CloseAuthorizeWindow();

                Assert.True(events.ClosedEvent.WaitOne(TimeSpan.FromSeconds(10)));
            }
        }
    }
}
