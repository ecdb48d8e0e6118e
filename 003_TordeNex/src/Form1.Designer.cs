namespace TordeNex
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.PB_LOAD_PROJECT = new System.Windows.Forms.Button();
            this.PB_DISPLAY_ASSOCIATIONS = new System.Windows.Forms.Button();
            this.PB_STORE_SCHEMA = new System.Windows.Forms.Button();
            this.IDCANCEL = new System.Windows.Forms.Button();
            this.PB_DISPLAY_FIELDS = new System.Windows.Forms.Button();
            this.PB_SETLOGIN = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.PB_VIEW_METADATA = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(13, 13);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(608, 405);
            this.dataGridView1.TabIndex = 1000;
            // 
            // PB_LOAD_PROJECT
            // 
            this.PB_LOAD_PROJECT.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_LOAD_PROJECT.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_LOAD_PROJECT.Location = new System.Drawing.Point(653, 13);
            this.PB_LOAD_PROJECT.Name = "PB_LOAD_PROJECT";
            this.PB_LOAD_PROJECT.Size = new System.Drawing.Size(200, 23);
            this.PB_LOAD_PROJECT.TabIndex = 10;
            this.PB_LOAD_PROJECT.Text = "Load Project from Portal...";
            this.PB_LOAD_PROJECT.UseVisualStyleBackColor = true;
            this.PB_LOAD_PROJECT.Click += new System.EventHandler(this.PB_LOAD_PROJECT_Click);
            // 
            // PB_DISPLAY_ASSOCIATIONS
            // 
            this.PB_DISPLAY_ASSOCIATIONS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_DISPLAY_ASSOCIATIONS.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_DISPLAY_ASSOCIATIONS.Location = new System.Drawing.Point(653, 100);
            this.PB_DISPLAY_ASSOCIATIONS.Name = "PB_DISPLAY_ASSOCIATIONS";
            this.PB_DISPLAY_ASSOCIATIONS.Size = new System.Drawing.Size(200, 23);
            this.PB_DISPLAY_ASSOCIATIONS.TabIndex = 40;
            this.PB_DISPLAY_ASSOCIATIONS.Text = "Display Relations...";
            this.PB_DISPLAY_ASSOCIATIONS.UseVisualStyleBackColor = true;
            this.PB_DISPLAY_ASSOCIATIONS.Click += new System.EventHandler(this.PB_DISPLAY_ASSOCIATIONS_Click);
            // 
            // PB_STORE_SCHEMA
            // 
            this.PB_STORE_SCHEMA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_STORE_SCHEMA.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_STORE_SCHEMA.Location = new System.Drawing.Point(653, 42);
            this.PB_STORE_SCHEMA.Name = "PB_STORE_SCHEMA";
            this.PB_STORE_SCHEMA.Size = new System.Drawing.Size(200, 23);
            this.PB_STORE_SCHEMA.TabIndex = 20;
            this.PB_STORE_SCHEMA.Text = "Store Schema to OData DB";
            this.PB_STORE_SCHEMA.UseVisualStyleBackColor = true;
            this.PB_STORE_SCHEMA.Click += new System.EventHandler(this.PB_STORE_SCHEMA_Click);
            // 
            // IDCANCEL
            // 
            this.IDCANCEL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.IDCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.IDCANCEL.Location = new System.Drawing.Point(653, 187);
            this.IDCANCEL.Name = "IDCANCEL";
            this.IDCANCEL.Size = new System.Drawing.Size(200, 23);
            this.IDCANCEL.TabIndex = 150;
            this.IDCANCEL.Text = "Close";
            this.IDCANCEL.UseVisualStyleBackColor = true;
            this.IDCANCEL.Click += new System.EventHandler(this.IDCANCEL_Click);
            // 
            // PB_DISPLAY_FIELDS
            // 
            this.PB_DISPLAY_FIELDS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_DISPLAY_FIELDS.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_DISPLAY_FIELDS.Location = new System.Drawing.Point(653, 71);
            this.PB_DISPLAY_FIELDS.Name = "PB_DISPLAY_FIELDS";
            this.PB_DISPLAY_FIELDS.Size = new System.Drawing.Size(200, 23);
            this.PB_DISPLAY_FIELDS.TabIndex = 30;
            this.PB_DISPLAY_FIELDS.Text = "Display Fields...";
            this.PB_DISPLAY_FIELDS.UseVisualStyleBackColor = true;
            this.PB_DISPLAY_FIELDS.Click += new System.EventHandler(this.PB_DISPLAY_FIELDS_Click);
            // 
            // PB_SETLOGIN
            // 
            this.PB_SETLOGIN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_SETLOGIN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_SETLOGIN.Location = new System.Drawing.Point(653, 129);
            this.PB_SETLOGIN.Name = "PB_SETLOGIN";
            this.PB_SETLOGIN.Size = new System.Drawing.Size(200, 23);
            this.PB_SETLOGIN.TabIndex = 50;
            this.PB_SETLOGIN.Text = "Set Login...";
            this.PB_SETLOGIN.UseVisualStyleBackColor = true;
            this.PB_SETLOGIN.Click += new System.EventHandler(this.PB_SETLOGIN_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = global::TordeNex.Properties.Resources.OData_logo_normal;
            this.pictureBox1.Location = new System.Drawing.Point(821, 386);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1001;
            this.pictureBox1.TabStop = false;
            // 
            // PB_VIEW_METADATA
            // 
            this.PB_VIEW_METADATA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_VIEW_METADATA.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_VIEW_METADATA.Location = new System.Drawing.Point(653, 158);
            this.PB_VIEW_METADATA.Name = "PB_VIEW_METADATA";
            this.PB_VIEW_METADATA.Size = new System.Drawing.Size(200, 23);
            this.PB_VIEW_METADATA.TabIndex = 60;
            this.PB_VIEW_METADATA.Text = "View Service Document...";
            this.PB_VIEW_METADATA.UseVisualStyleBackColor = true;
            this.PB_VIEW_METADATA.Click += new System.EventHandler(this.PB_VIEW_METADATA_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AcceptButton = this.PB_LOAD_PROJECT;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDCANCEL;
            this.ClientSize = new System.Drawing.Size(865, 441);
            this.Controls.Add(this.PB_VIEW_METADATA);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.PB_SETLOGIN);
            this.Controls.Add(this.PB_DISPLAY_FIELDS);
            this.Controls.Add(this.IDCANCEL);
            this.Controls.Add(this.PB_STORE_SCHEMA);
            this.Controls.Add(this.PB_DISPLAY_ASSOCIATIONS);
            this.Controls.Add(this.PB_LOAD_PROJECT);
            this.Controls.Add(this.dataGridView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "ZalviRo OData Schema Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button PB_LOAD_PROJECT;
        private System.Windows.Forms.Button PB_DISPLAY_ASSOCIATIONS;
        private System.Windows.Forms.Button PB_STORE_SCHEMA;
        private System.Windows.Forms.Button IDCANCEL;
        private System.Windows.Forms.Button PB_DISPLAY_FIELDS;
        private System.Windows.Forms.Button PB_SETLOGIN;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button PB_VIEW_METADATA;
        private System.Windows.Forms.Timer timer1;
    }
}
