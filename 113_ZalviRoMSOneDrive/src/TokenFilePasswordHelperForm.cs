/*
 * Shows a small dialog that asks for a token password, with an optional second box for confirming
 * it. OK closes the dialog with DialogResult.OK. When confirmation is on and the two entries
 * differ, OK shows an error and leaves the dialog open instead. Cancel, the Escape key or the
 * second button close it with DialogResult.Cancel. Password gives back the SecureString from the
 * first box.
 */
namespace ZalviRo.MS.OneDrive
{
    using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Security;
	using System.Windows.Forms;
	using ZalviRo.Core.Forms;
	using ZalviRo.Core.Forms.FormFont;
	using ZalviRo.Core.Strings;

	public class TokenFilePasswordHelperForm : Form
    {
        private IContainer components;
        private Button button1;
        private Button button2;
        private SecureStringTextBox secureStringTextBox1;
        private SecureStringTextBox secureStringTextBox2;

        public TokenFilePasswordHelperForm()
        {
            InitializeComponent();
            CenterToParent();
            new FormFontModifier(this, true, true);

        }


        /// <summary>
        /// Must be set before the form is shown, because the Shown handler reads it to reveal the
        /// confirmation box.
        /// </summary>
        public bool ShowPasswordConfirmation { get; set; }

        /// <summary>
        /// Returns the first box's SecureString itself, not a copy.
        /// </summary>
        public SecureString Password
        {
            get
            {
                return secureStringTextBox1.SecureString;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (ShowPasswordConfirmation && !PasswordsMatch())
            {
                MessageBox.Show(this, "Passwords don't match", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Compares both entries as plain strings. Both copies are passed to Wipe in the finally
        /// block, even when conversion throws partway.
        /// </summary>
        private bool PasswordsMatch()
        {
            var password = (string)null;
            var confirmation = (string)null;
            try
            {
                password = secureStringTextBox1.SecureString.ToNonSecureString();
                confirmation = secureStringTextBox2.SecureString.ToNonSecureString();
                return (password == confirmation);
            }
            finally
            { 
                if (password != null)
                {
                    password.Wipe();
                }
                if (confirmation != null)
                { 
                    confirmation.Wipe();
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Focuses the first box. When confirmation is wanted, it also makes the second box
        /// visible, since that box starts hidden.
        /// </summary>
        private void PasswordHelperForm_Shown(object sender, EventArgs e)
        {
            if (ShowPasswordConfirmation)
            {
                secureStringTextBox2.Visible = true;
            }
            secureStringTextBox1.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Button1 is the AcceptButton, so Enter acts as OK. Button2 is the CancelButton and also
        /// has DialogResult.Cancel, so Escape closes the form. Each password box starts with its
        /// own empty SecureString.
        /// </summary>
        private void InitializeComponent()
        {
            var secureString1 = new SecureString();
            var secureString2 = new SecureString();
            var resources = new ComponentResourceManager(typeof(TokenFilePasswordHelperForm));
            this.button1 = new Button();
            this.button2 = new Button();
            this.secureStringTextBox1 = new SecureStringTextBox();
            this.secureStringTextBox2 = new SecureStringTextBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button1.Location = new Point(257, 12);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(257, 42);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // secureStringTextBox1
            // 
            this.secureStringTextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.secureStringTextBox1.Location = new Point(13, 23);
            this.secureStringTextBox1.Margin = new Padding(4);
            this.secureStringTextBox1.Name = "secureStringTextBox1";
            this.secureStringTextBox1.PasswordChar = '●';
            this.secureStringTextBox1.RevealPassword = false;
            this.secureStringTextBox1.SecureString = secureString1;
            this.secureStringTextBox1.Size = new Size(200, 25);
            this.secureStringTextBox1.TabIndex = 2;
            // 
            // secureStringTextBox2
            // 
            this.secureStringTextBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.secureStringTextBox2.Location = new Point(13, 52);
            this.secureStringTextBox2.Margin = new Padding(4);
            this.secureStringTextBox2.Name = "secureStringTextBox2";
            this.secureStringTextBox2.PasswordChar = '●';
            this.secureStringTextBox2.RevealPassword = false;
            this.secureStringTextBox2.SecureString = secureString2;
            this.secureStringTextBox2.Size = new Size(200, 25);
            this.secureStringTextBox2.TabIndex = 3;
            this.secureStringTextBox2.Visible = false;
            // 
            // PasswordHelperForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(344, 103);
            this.Controls.Add(this.secureStringTextBox2);
            this.Controls.Add(this.secureStringTextBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "PasswordHelperForm";
            this.Text = "Token password";
            this.Shown += new EventHandler(this.PasswordHelperForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
