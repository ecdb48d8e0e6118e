/*
 * Password box that keeps the typed characters in a SecureString and shows only a mask in an inner
 * TextBox. Key presses, Delete, paste and clear messages are caught and applied to the secure
 * store at the inner box's caret or selection. ResetDisplayCharacters then rebuilds the visible
 * text from the store's length, or from a plain copy when RevealPassword is on. Copy, cut and
 * Ctrl+Insert are swallowed by the inner box, whose caret and selection are the only position
 * state the edits read.
 */
using System;
using System.Windows.Forms;

namespace ZalviRo.Core.Forms
{
    using System;
    using System.Security;
    using System.Windows.Forms;

    using ZalviRo.Core.Strings;

    public class SecureStringTextBox : UserControl
    {
        #region Fields

        /// <summary>
        /// Default mask character. Each secure character is shown as one copy of it.
        /// </summary>
        private char _passwordChar = '●';
        /// <summary>
        /// Starts empty, and the SecureString setter never lets it become null.
        /// </summary>
        private SecureString _secureString = new SecureString();
        private bool revealPassword;
        private System.ComponentModel.IContainer components;
        private SecureStringTextBox.InternalTextBox inputBox;

        #endregion Fields

        #region Constructors

        public SecureStringTextBox()
        {
            this.InitializeComponent();
            // The back-reference lets the inner box route pasted characters and clear messages
            // into this control. It must come after InitializeComponent, which creates inputBox.
            this.inputBox.SecureStringControl = this;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets InputBox.
        /// </summary>
        /// <remarks>
        /// The InputBox exposes an alternate TextBox with populated with dummy characters. 
        /// It doesn't accept any key press event, keyboard event other than copy into its text input area.
        /// </remarks>
        public TextBox InputBox
        {
            get { return this.inputBox; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RevealPassword.
        /// </summary>
        public bool RevealPassword
        {
            get
            {
                return this.revealPassword;
            }

            set
            {
                this.revealPassword = value;
                // Redraws at the current caret so switching between mask and plain text keeps the
                // cursor in place.
                this.ResetDisplayCharacters(this.inputBox.SelectionStart);
            }
        }

        /// <summary>
        /// Gets or sets SecureString of the input
        /// </summary>
        public SecureString SecureString
        {
            get
            {
                return this._secureString;
            }

            set
            {
                this._secureString = value ?? new SecureString();
                // After the store is replaced, UpdateText drops any selection and redraws with the
                // caret at 0.
                this.UpdateText();
            }
        }

        #endregion Properties

        #region Public members
        /// <summary>
        /// Gets or sets PasswordChar.
        /// </summary>
        /// <remarks>
        /// Used to mask out the characters in the text box with the specified character.
        /// </remarks>
        public char PasswordChar
        {
            get
            {
                return this._passwordChar;
            }

            set
            {
                // Only stored here, so a new mask character appears at the next redraw.
                this._passwordChar = value;
            }
        }
        #endregion Public members
        #region Event Handlers
        private void InputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Back)
            {
                // Handled stays false, so the inner TextBox still applies the backspace to its own
                // masked text, keeping both lengths equal.
                this.ProcessBackspace();
            }
            else
            {
                // A true result marks the key handled, so the TextBox does not insert the real
                // character. The mask is drawn by ResetDisplayCharacters instead.
                e.Handled = this.ProcessNewCharacter(e.KeyChar);
            }
        }
        #endregion Event Handlers

        #region Internal members
        #region Methods

        internal bool ProcessNewCharacter(char character)
        {
            // Skip the new line character.
            if (character.Equals('\r') || character.Equals((char)Keys.Escape))
            {
                // Returning false leaves carriage return and Escape unhandled and keeps them out
                // of the store.
                return false;
            }

            if (this.inputBox.SelectionLength > 0)
            {
                // Typing over a selection first deletes the selected secure characters, just as a
                // TextBox replaces selected text.
                this.RemoveSelectedCharacters();
            }

            this._secureString.InsertAt(
                this.inputBox.SelectionStart,
                character);

            // The argument is computed before the redraw changes the selection. For example, with
            // "abc" and the caret at 1, typing x stores "axbc", shows four mask characters and
            // puts the caret at 2.
            this.ResetDisplayCharacters(
                this.inputBox.SelectionStart + 1);
            
            return true;
        }
        #endregion Methods
        #endregion Internal members

        #region Private members
        #region Methods

        private void RemoveSelectedCharacters()
        {
            for (int i = 0; i < this.inputBox.SelectionLength; i++)
            {
                // Each RemoveAt shifts the later characters down, so removing at the same index
                // SelectionLength times clears the range. A selection starting at 2 with length 3
                // removes the original indexes 2, 3 and 4.
                this._secureString.RemoveAt(this.inputBox.SelectionStart);
            }
        }

        private void ResetDisplayCharacters(int caretPosition)
        {
            if (this.RevealPassword == true)
            {
                //Inputs is seurity sensitive can put the secretes either in global readable variables
                //Call the wipe routine to easily clear the content of the sting insteaded of left it to the garbage collector 
                string ss = null;
                try
                {
                    // Only in reveal mode does a plain string copy of the secret exist. If the
                    // conversion or the assignment throws, the copy is passed to Wipe.
                    ss = this._secureString.ToNonSecureString();
                    this.inputBox.Text = ss;
                }
                catch (Exception)
                {
                    if (ss != null)
                    {
                        ss.Wipe();
                    }
                }
            }
            else
            {
                this.InputBox.Text.Wipe(); //Clean up before creating the new value
                // The mask string only shows the length of the secret. Five stored characters
                // appear as five copies of _passwordChar.
                this.inputBox.Text = new string(this._passwordChar, this._secureString.Length);
            }

            // Replacing Text moves the caret, so it is put back explicitly.
            this.inputBox.SelectionStart = caretPosition;
        }

        private void ProcessBackspace()
        {
            if (this.inputBox.SelectionLength > 0)
            {
                this.RemoveSelectedCharacters();
                return;
            }

            if (this.inputBox.SelectionStart > 0)
            {
                // Removes the character before the caret, matching what the TextBox deletes from
                // the mask when the key is left unhandled.
                this._secureString.RemoveAt(this.inputBox.SelectionStart - 1);
            }
        }

        private void InputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.ProcessDelete();
                // Marked handled so the TextBox does not delete on its own. ProcessDelete redraws
                // the mask itself.
                e.Handled = true;
            }
            else
            {
                if (this.IsIgnorableKey(e.KeyCode))
                {
                    e.Handled = true;
                }
            }
        }

        private bool IsIgnorableKey(Keys key)
        {
            // Escape and Return are swallowed in KeyDown as well as skipped in
            // ProcessNewCharacter.
            return key == Keys.Escape || key == Keys.Return;
        }

        private void ProcessDelete()
        {
            if (this.inputBox.SelectionLength > 0)
            {
                this.RemoveSelectedCharacters();
            }
            else
            {
                // At the end of the text there is nothing after the caret, so no secure character
                // is removed.
                if (this.inputBox.SelectionStart < this.inputBox.Text.Length)
                {
                    this._secureString.RemoveAt(this.inputBox.SelectionStart);
                }
            }

            this.ResetDisplayCharacters(this.inputBox.SelectionStart);
        }

        private void UpdateText()
        {
            this.inputBox.SelectionLength = 0;
            this.ResetDisplayCharacters(0);
        }
        #endregion Methods
        #endregion Private members

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.inputBox = new SecureStringTextBox.InternalTextBox();
            this.SuspendLayout();
            // 
            // inputBox
            // 
            this.inputBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputBox.Location = new System.Drawing.Point(0, 0);
            this.inputBox.Margin = new System.Windows.Forms.Padding(4);
            this.inputBox.Name = "inputBox";
            this.inputBox.Size = new System.Drawing.Size(200, 20);
            this.inputBox.TabIndex = 0;
            this.inputBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.InputBox_KeyDown);
            this.inputBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.InputBox_KeyPress);
            // 
            // SecureStringTextBox
            // 
            this.Controls.Add(this.inputBox);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SecureStringTextBox";
            this.Size = new System.Drawing.Size(200, 25);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region SecureStringTextBox inner classes
        /// <summary>
        /// Inner TextBox that sends paste and clear messages into the owning control and blocks
        /// copy and cut, so the plain text never moves through the clipboard or the base TextBox.
        /// </summary>
        internal class InternalTextBox : TextBox
        {
            #region Internal members

            internal SecureStringTextBox SecureStringControl { get; set; }

            private const int WM_CUT = 0x0300;
            private const int WM_CLEAR = 0x0303;
            #endregion Internal members
            #region Event Handlers

            protected override void WndProc(ref Message m)
            {
                // Handle copy/paste action
                if (m.Msg == NativeMethods.WM_PASTE)
                {
                    // Newlines become spaces. Carriage returns are then dropped by
                    // ProcessNewCharacter, so a pasted "a\r\nb" is stored as "a b".
                    string clipboardText = Clipboard.GetText().Replace('\n', ' ');
                    try
                    {
                        for (int i = 0; i < clipboardText.Length; i++)
                        {
                            this.SecureStringControl.ProcessNewCharacter(clipboardText[i]);
                        }
                    }
                    finally
                    {
                        clipboardText.Wipe();
                    }

                    // Returning without calling base.WndProc stops the TextBox from pasting the
                    // raw clipboard text into the visible box.
                    return;
                }

                // Cut is swallowed like Ctrl+X; clear removes the selection from the secure store.
                if (m.Msg == WM_CUT)
                {
                    return;
                }

                if (m.Msg == WM_CLEAR)
                {
                    // Only a selection is cleared. Without this guard, ProcessDelete would remove
                    // the character at the caret.
                    if (this.SelectionLength > 0)
                    {
                        this.SecureStringControl.ProcessDelete();
                    }

                    return;
                }

                base.WndProc(ref m);
            }

            [System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "PostMessageA", SetLastError = true)]
            public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == (Keys.V | Keys.Control))
                {
                    // Posting WM_PASTE to this box sends Ctrl+V through the WndProc paste path
                    // later, and returning true stops the default paste.
                    PostMessage(this.Handle, NativeMethods.WM_PASTE, new IntPtr(0), new IntPtr(0));
                    return true;
                }

                if (keyData == (Keys.C | Keys.Control)
                    || keyData == (Keys.Insert | Keys.Control)
                    || keyData == (Keys.X | Keys.Control))
                {
                    // surpess copy/cute action
                    return true;
                }
                
                return base.ProcessCmdKey(ref msg, keyData);
            }

            #endregion Event Handlers
        }
        #endregion SecureStringTextBox inner classes

    }
}
