/*
 * Modal login dialog that collects a user ID and password. OK trims both fields into User and Pass
 * and closes with DialogResult.OK. Cancel closes through the button's DialogResult and leaves User
 * and Pass unassigned.
 */
using ZalviRo.Sap.Client.Data;
using DDIXLib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc
{
	public class FormLoginSAP : Form
	{
		private IContainer components = null;
		private Label label3;
		private Label label4;
		private TextBox textBoxPassword;
		private TextBox textBoxUserID;
		private PictureBox pictureBox1;
		private Button IDOK;
		private Button IDCANCEL;

		public FormLoginSAP()
		{
			InitializeComponent();
		}

		public string User { get; set; }
		public string Pass { get; set; }

		private void IDOK_Click(object sender, EventArgs e)
		{
			// Both values are trimmed, the password included, so leading or trailing spaces never
			// reach User or Pass.
			User = textBoxUserID.Text.Trim();
			Pass = textBoxPassword.Text.Trim();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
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
		/// AcceptButton and CancelButton map Enter to IDOK and Escape to IDCANCEL.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLoginSAP));
			label3 = new Label();
			label4 = new Label();
			textBoxPassword = new TextBox();
			textBoxUserID = new TextBox();
			pictureBox1 = new PictureBox();
			IDOK = new Button();
			IDCANCEL = new Button();
			((ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();

			label3.AutoSize = true;
			label3.Location = new Point(16, 43);
			label3.Margin = new Padding(4, 0, 4, 0);
			label3.Name = @"label3";
			label3.Size = new Size(55, 17);
			label3.TabIndex = 6;
			label3.Text = @"User ID";

			label4.AutoSize = true;
			label4.Location = new Point(16, 71);
			label4.Margin = new Padding(4, 0, 4, 0);
			label4.Name = @"label4";
			label4.Size = new Size(69, 17);
			label4.TabIndex = 7;
			label4.Text = @"Password";

			textBoxPassword.Location = new Point(95, 64);
			textBoxPassword.Margin = new Padding(4);
			textBoxPassword.Name = @"textBoxPassword";
			textBoxPassword.PasswordChar = '*';
			textBoxPassword.Size = new Size(308, 22);
			textBoxPassword.TabIndex = 10;

			textBoxUserID.Location = new Point(95, 34);
			textBoxUserID.Margin = new Padding(4);
			textBoxUserID.Name = @"textBoxUserID";
			textBoxUserID.Size = new Size(308, 22);
			textBoxUserID.TabIndex = 9;

			pictureBox1.Image = (Image)resources.GetObject(@"pictureBox1.Image");
			pictureBox1.Location = new Point(464, 74);
			pictureBox1.Margin = new Padding(4);
			pictureBox1.Name = @"pictureBox1";
			pictureBox1.Size = new Size(43, 42);
			pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			pictureBox1.TabIndex = 12;
			pictureBox1.TabStop = false;

			IDOK.Location = new Point(435, 9);
			IDOK.Margin = new Padding(4);
			IDOK.Name = @"IDOK";
			IDOK.Size = new Size(100, 28);
			IDOK.TabIndex = 13;
			IDOK.Text = @"OK";
			IDOK.UseVisualStyleBackColor = true;
			IDOK.Click += IDOK_Click;

			IDCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			IDCANCEL.Location = new Point(435, 37);
			IDCANCEL.Margin = new Padding(4);
			IDCANCEL.Name = @"IDCANCEL";
			IDCANCEL.Size = new Size(100, 28);
			IDCANCEL.TabIndex = 14;
			IDCANCEL.Text = @"Cancel";
			IDCANCEL.UseVisualStyleBackColor = true;

			AcceptButton = IDOK;
			AutoScaleDimensions = new SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = IDCANCEL;
			ClientSize = new Size(551, 137);
			Controls.Add(IDCANCEL);
			Controls.Add(IDOK);
			Controls.Add(pictureBox1);
			Controls.Add(label3);
			Controls.Add(label4);
			Controls.Add(textBoxPassword);
			Controls.Add(textBoxUserID);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (Icon)resources.GetObject(@"$this.Icon");
			Margin = new Padding(4);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = @"FormLoginSAP";
			SizeGripStyle = SizeGripStyle.Hide;
			Text = @"SAP Logon";
			((ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
