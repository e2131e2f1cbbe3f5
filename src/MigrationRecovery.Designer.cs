namespace SQLMigrationUtility
{
    partial class MigrationRecovery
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
            this.checkedListBoxArchive = new System.Windows.Forms.CheckedListBox();
            this.buttonListRefresh = new System.Windows.Forms.Button();
            this.buttonRevertMigration = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkedListBoxArchive
            // 
            this.checkedListBoxArchive.FormattingEnabled = true;
            this.checkedListBoxArchive.Location = new System.Drawing.Point(12, 88);
            this.checkedListBoxArchive.Name = "checkedListBoxArchive";
            this.checkedListBoxArchive.Size = new System.Drawing.Size(588, 214);
            this.checkedListBoxArchive.TabIndex = 0;
            // 
            // buttonListRefresh
            // 
            this.buttonListRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonListRefresh.Location = new System.Drawing.Point(503, 12);
            this.buttonListRefresh.Name = "buttonListRefresh";
            this.buttonListRefresh.Size = new System.Drawing.Size(97, 38);
            this.buttonListRefresh.TabIndex = 1;
            this.buttonListRefresh.Text = "Search";
            this.buttonListRefresh.UseVisualStyleBackColor = true;
            this.buttonListRefresh.Click += new System.EventHandler(this.buttonListRefresh_Click);
            // 
            // buttonRevertMigration
            // 
            this.buttonRevertMigration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRevertMigration.Location = new System.Drawing.Point(458, 313);
            this.buttonRevertMigration.Name = "buttonRevertMigration";
            this.buttonRevertMigration.Size = new System.Drawing.Size(142, 30);
            this.buttonRevertMigration.TabIndex = 2;
            this.buttonRevertMigration.Text = "Revert Migration";
            this.buttonRevertMigration.UseVisualStyleBackColor = true;
            this.buttonRevertMigration.Click += new System.EventHandler(this.buttonRevertMigration_Click);
            // 
            // MigrationRecovery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(612, 355);
            this.Controls.Add(this.buttonRevertMigration);
            this.Controls.Add(this.buttonListRefresh);
            this.Controls.Add(this.checkedListBoxArchive);
            this.Name = "MigrationRecovery";
            this.Text = "Migration Recovery";
            this.Load += new System.EventHandler(this.MigrationRecovery_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.CheckedListBox checkedListBoxArchive;
        private System.Windows.Forms.Button buttonListRefresh;
        private System.Windows.Forms.Button buttonRevertMigration;
    }
}
