namespace SQLMigrationUtility
{
    partial class ApplicationSettingsForm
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxArchiveDB = new System.Windows.Forms.ComboBox();
            this.buttonManageConnections = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonOpenSettingsFolder = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Archive Database Connection:";
            // 
            // comboBoxArchiveDB
            // 
            this.comboBoxArchiveDB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxArchiveDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxArchiveDB.FormattingEnabled = true;
            this.comboBoxArchiveDB.Location = new System.Drawing.Point(170, 9);
            this.comboBoxArchiveDB.Name = "comboBoxArchiveDB";
            this.comboBoxArchiveDB.Size = new System.Drawing.Size(268, 21);
            this.comboBoxArchiveDB.TabIndex = 1;
            // 
            // buttonManageConnections
            // 
            this.buttonManageConnections.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonManageConnections.Location = new System.Drawing.Point(170, 36);
            this.buttonManageConnections.Name = "buttonManageConnections";
            this.buttonManageConnections.Size = new System.Drawing.Size(268, 31);
            this.buttonManageConnections.TabIndex = 2;
            this.buttonManageConnections.Text = "Manage Connections";
            this.buttonManageConnections.UseVisualStyleBackColor = true;
            this.buttonManageConnections.Click += new System.EventHandler(this.buttonManageConnections_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(328, 284);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(110, 40);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonOpenSettingsFolder
            // 
            this.buttonOpenSettingsFolder.Location = new System.Drawing.Point(238, 73);
            this.buttonOpenSettingsFolder.Name = "buttonOpenSettingsFolder";
            this.buttonOpenSettingsFolder.Size = new System.Drawing.Size(200, 23);
            this.buttonOpenSettingsFolder.TabIndex = 4;
            this.buttonOpenSettingsFolder.Text = "Open Settings Folder";
            this.buttonOpenSettingsFolder.UseVisualStyleBackColor = true;
            this.buttonOpenSettingsFolder.Click += new System.EventHandler(this.buttonOpenSettingsFolder_Click);
            // 
            // ApplicationSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 336);
            this.Controls.Add(this.buttonOpenSettingsFolder);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonManageConnections);
            this.Controls.Add(this.comboBoxArchiveDB);
            this.Controls.Add(this.label1);
            this.Name = "ApplicationSettingsForm";
            this.Text = "Application Settings";
            this.Load += new System.EventHandler(this.ApplicationSettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxArchiveDB;
        private System.Windows.Forms.Button buttonManageConnections;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonOpenSettingsFolder;
    }
}
