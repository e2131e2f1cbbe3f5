namespace SQLMigrationUtility
{
    partial class ConnectionManager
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
            this.listBoxConnections = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxDatabase = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.listBoxConnections.Bounds = new System.Drawing.Rectangle(12, 12, 426, 134);
            this.listBoxConnections.Name = "listBoxConnections";
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 158);
            this.label1.Text = "Server:";
            this.textBoxServer.Bounds = new System.Drawing.Rectangle(100, 155, 338, 20);
            this.textBoxServer.Name = "textBoxServer";
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 184);
            this.label2.Text = "Database:";
            this.textBoxDatabase.Bounds = new System.Drawing.Rectangle(100, 181, 338, 20);
            this.textBoxDatabase.Name = "textBoxDatabase";
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 210);
            this.label3.Text = "User:";
            this.textBoxUser.Bounds = new System.Drawing.Rectangle(100, 207, 338, 20);
            this.textBoxUser.Name = "textBoxUser";
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 236);
            this.label4.Text = "Password:";
            this.textBoxPassword.Bounds = new System.Drawing.Rectangle(100, 233, 338, 20);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.buttonAdd.Bounds = new System.Drawing.Rectangle(100, 262, 100, 28);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Text = "Add";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            this.buttonRemove.Bounds = new System.Drawing.Rectangle(206, 262, 100, 28);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            this.buttonOK.Bounds = new System.Drawing.Rectangle(338, 262, 100, 28);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 302);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.listBoxConnections, this.label1, this.textBoxServer, this.label2, this.textBoxDatabase, this.label3,
                this.textBoxUser, this.label4, this.textBoxPassword, this.buttonAdd, this.buttonRemove, this.buttonOK });
            this.Name = "ConnectionManager";
            this.Text = "Connection Manager";
            this.Load += new System.EventHandler(this.ConnectionManager_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ListBox listBoxConnections;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxServer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxDatabase;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxUser;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonOK;
    }
}
