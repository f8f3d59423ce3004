namespace ContactsRestorer
{
    partial class MainContactsRestForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.contactsGridView = new System.Windows.Forms.DataGridView();
            this.RestoreContacts = new System.Windows.Forms.Button();
            this.Path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CbColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ContactColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.contactsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // contactsGridView
            // 
            this.contactsGridView.AllowUserToAddRows = false;
            this.contactsGridView.AllowUserToDeleteRows = false;
            this.contactsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.contactsGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Path,
            this.CbColumn,
            this.ContactColumn});
            this.contactsGridView.Location = new System.Drawing.Point(16, 56);
            this.contactsGridView.Name = "contactsGridView";
            this.contactsGridView.RowHeadersVisible = false;
            this.contactsGridView.Size = new System.Drawing.Size(600, 500);
            this.contactsGridView.TabIndex = 1;
            // 
            // RestoreContacts
            // 
            this.RestoreContacts.Location = new System.Drawing.Point(16, 16);
            this.RestoreContacts.Name = "RestoreContacts";
            this.RestoreContacts.Size = new System.Drawing.Size(241, 28);
            this.RestoreContacts.TabIndex = 0;
            this.RestoreContacts.Text = "Restore Contacts";
            this.RestoreContacts.UseVisualStyleBackColor = true;
            this.RestoreContacts.Click += new System.EventHandler(this.RestoreContacts_Click);
            // 
            // Path
            // 
            this.Path.DataPropertyName = "Path";
            this.Path.Name = "Path";
            this.Path.Visible = false;
            // 
            // CbColumn
            // 
            this.CbColumn.DataPropertyName = "CbColumn";
            this.CbColumn.HeaderText = "";
            this.CbColumn.Name = "CbColumn";
            this.CbColumn.ToolTipText = "Select contacts to restore";
            this.CbColumn.Width = 30;
            // 
            // ContactColumn
            // 
            this.ContactColumn.DataPropertyName = "ContactColumn";
            this.ContactColumn.HeaderText = "Contact";
            this.ContactColumn.Name = "ContactColumn";
            this.ContactColumn.ReadOnly = true;
            this.ContactColumn.Width = 560;
            // 
            // MainContactsRestForm
            // 
            this.ClientSize = new System.Drawing.Size(632, 572);
            this.Controls.Add(this.RestoreContacts);
            this.Controls.Add(this.contactsGridView);
            this.Name = "MainContactsRestForm";
            this.Text = "AweSync Contacts Restorer";
            this.Load += new System.EventHandler(this.MainContactsRestForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.contactsGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView contactsGridView;
        private System.Windows.Forms.Button RestoreContacts;
        private System.Windows.Forms.DataGridViewTextBoxColumn Path;
        private System.Windows.Forms.DataGridViewCheckBoxColumn CbColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ContactColumn;
    }
}
