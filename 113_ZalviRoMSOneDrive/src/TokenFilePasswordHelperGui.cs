using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZalviRo.Core.Strings;
using ZalviRo.Google.InfraStructure;

namespace ZalviRo.MS.OneDrive
{
  /// <summary>
  /// Implementation of the <see cref="ITokenFilePasswordHelperGui"/> 
  /// </summary>
  [ComVisible(true)]
  [Guid("C852E418-48DE-4655-BAFE-CD884F546C0D")]
  [ComDefaultInterface(typeof(ITokenFilePasswordHelper))]
  public class TokenFilePasswordHelperGui : TokenFilePasswordHelper, ITokenFilePasswordHelper, ITokenFilePasswordHelperGui
  {
    IWin32Window _parent;

    /// <summary>
    /// Gets or sets whether to ask for password confirmation on a set password action.
    /// </summary>
    public bool ShowPasswordConfirmation { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="TokenFilePasswordHelperGui"/> class.
    /// </summary>
    public TokenFilePasswordHelperGui()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TokenFilePasswordHelperGui"/> class.
    /// </summary>
    /// <param name="parent">Parent window of the handler.</param>
    public TokenFilePasswordHelperGui(IWin32Window parent)
    {
      _parent = parent;
    }

    bool _passwordAsked;

    /// <summary>
    /// Returns the password. This implementation shows a gui asking for the password once, unless
    /// a password was set through <see cref="SetPassword"/>; <see cref="SetAskPasswordOnce"/> makes it ask again.
    /// </summary>
    /// <returns>The user entered password or password set through <see cref="TokenFilePasswordHelper.SetPassword"/>.</returns>
    /// <exception cref="System.OperationCanceledException">When user cancels the operation.</exception>
    public override string GetPassword()
    {
      // The dialog is shown at most once until ClearPassword or SetAskPasswordOnce resets the
      // flag.
      if (!_passwordAsked)
      {
        using (TokenFilePasswordHelperForm form = new TokenFilePasswordHelperForm { ShowPasswordConfirmation = ShowPasswordConfirmation })
        {
          if (form.ShowDialog(_parent) == DialogResult.OK)
          {
            // The old password is cleared only after OK, so cancelling keeps the previous one and
            // throws OperationCanceledException.
            base.ClearPassword();
            Password = form.Password;
            _passwordAsked = true;
          }
          else
            throw new System.OperationCanceledException();
        }
      }

      // A null Password makes callers fall back to the default entropy, so an unset password and
      // an empty one decrypt the same file.
      if (Password != null)
        return Password.ToNonSecureString();
      return null;
    }

    /// <summary>
    /// Sets the optional password for file caches (such <see cref="FileTokenCache"/>)
    /// </summary>
    /// <param name="password">The password to use; it might be null.</param>
    public override void SetPassword(string password)
    {
      // this method overrides the default behavior so we clear out the password first
      base.ClearPassword();
      // A null argument leaves no password while still suppressing the dialog.
      if (password != null)
      {
        // set the current password (a secure string)
        Password = password.ToSecureString(false);
      }
      // Set even for null, so a caller that sets a password programmatically never sees the
      // dialog.
      _passwordAsked = true; // no more asking for clients that use this method
    }

    /// <summary>
    /// Clears the current password.
    /// </summary>
    public override void ClearPassword()
    {
      // Resetting the flag means the next GetPassword shows the dialog again.
      base.ClearPassword();
      _passwordAsked = false;
    }

    /// <summary>
    /// Next time <see cref="ITokenFilePasswordHelper.GetPassword"/> is called, the user will be asked for a password again.
    /// </summary>
    /// <seealso cref="ITokenFilePasswordHelper.GetPassword"/>
    /// <seealso cref="TokenFilePasswordHelperGui.GetPassword"/>
    /// <seealso cref="TokenFilePasswordHelper.Password"/>
    /// <seealso cref="TokenFilePasswordHelper.SetPassword"/>
    public void SetAskPasswordOnce()
    {
      // The stored password is kept; it is only replaced if the user confirms the dialog.
      _passwordAsked = false;
    }
  }
}
