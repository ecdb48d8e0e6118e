using System;
using System.Collections.Generic;
using Xunit;
using ZalviRo.Ookii.Dialogs;

namespace Backend.Tests
{
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class CredentialDialogTests
    {
        [Fact]
        public void AnEntryNeverSavedGivesNoCredentialOrThrowsWhenAsked()
        {
            var entry = "/none-" + Guid.NewGuid().ToString("N");

            var result = PasswordsHelper.GetPasswordWithoutGUI(entry, "ZalviRo/RENRINO/Login/");

            Assert.Equal(string.Empty, result.UserName);
            Assert.Equal(0, result.SecurePassword.Length);
            Assert.Throws<KeyNotFoundException>(() => PasswordsHelper.GetPasswordWithoutGUI(entry, "ZalviRo/RENRINO/Login/", true));
        }
    }
}
