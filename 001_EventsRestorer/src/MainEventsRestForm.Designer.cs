namespace EventsRestorer
{
    partial class MainEventsRestForm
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEventsRestForm));
            this.eventsGridView = new System.Windows.Forms.DataGridView();
            this.EventsType = new System.Windows.Forms.ComboBox();
            this.RestoreEvents = new System.Windows.Forms.Button();
            this.DeselectAll = new System.Windows.Forms.Button();
            this.SelectAll = new System.Windows.Forms.Button();
            this.lblSelType = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CbCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DateStart = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DateLast = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Title = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DateDeleted = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsFileEnrcypted = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.eventsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // eventsGridView
            // 
            this.eventsGridView.AllowUserToAddRows = false;
            this.eventsGridView.AllowUserToDeleteRows = false;
            this.eventsGridView.AllowUserToResizeRows = false;
            this.eventsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.eventsGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Id,
            this.FilePath,
            this.CbCol,
            this.DateStart,
            this.DateLast,
            this.Title,
            this.DateDeleted,
            this.IsFileEnrcypted});
            this.eventsGridView.Location = new System.Drawing.Point(16, 98);
            this.eventsGridView.Margin = new System.Windows.Forms.Padding(4);
            this.eventsGridView.MultiSelect = false;
            this.eventsGridView.Name = "eventsGridView";
            this.eventsGridView.RowHeadersVisible = false;
            this.eventsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.eventsGridView.Size = new System.Drawing.Size(1021, 622);
            this.eventsGridView.TabIndex = 10;
            this.eventsGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.eventsGridView_CellMouseClick);
            // 
            // EventsType
            // 
            this.EventsType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EventsType.FormattingEnabled = true;
            this.EventsType.Items.AddRange(new object[] {
            "-Select-",
            "Lotus Notes",
            "Google"});
            this.EventsType.Location = new System.Drawing.Point(221, 12);
            this.EventsType.Margin = new System.Windows.Forms.Padding(4);
            this.EventsType.Name = "EventsType";
            this.EventsType.Size = new System.Drawing.Size(304, 24);
            this.EventsType.TabIndex = 1;
            this.EventsType.SelectedIndexChanged += new System.EventHandler(this.EventsType_SelectedIndexChanged);
            // 
            // RestoreEvents
            // 
            this.RestoreEvents.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RestoreEvents.Location = new System.Drawing.Point(516, 50);
            this.RestoreEvents.Margin = new System.Windows.Forms.Padding(4);
            this.RestoreEvents.Name = "RestoreEvents";
            this.RestoreEvents.Size = new System.Drawing.Size(241, 28);
            this.RestoreEvents.TabIndex = 6;
            this.RestoreEvents.Text = "Restore Events";
            this.RestoreEvents.UseVisualStyleBackColor = true;
            this.RestoreEvents.Click += new System.EventHandler(this.RestoreEvents_Click);
            // 
            // DeselectAll
            // 
            this.DeselectAll.Location = new System.Drawing.Point(267, 50);
            this.DeselectAll.Margin = new System.Windows.Forms.Padding(4);
            this.DeselectAll.Name = "DeselectAll";
            this.DeselectAll.Size = new System.Drawing.Size(241, 28);
            this.DeselectAll.TabIndex = 5;
            this.DeselectAll.Text = "Deselect All";
            this.DeselectAll.UseVisualStyleBackColor = true;
            this.DeselectAll.Click += new System.EventHandler(this.DeselectAll_Click);
            // 
            // SelectAll
            // 
            this.SelectAll.Location = new System.Drawing.Point(17, 50);
            this.SelectAll.Margin = new System.Windows.Forms.Padding(4);
            this.SelectAll.Name = "SelectAll";
            this.SelectAll.Size = new System.Drawing.Size(241, 28);
            this.SelectAll.TabIndex = 4;
            this.SelectAll.Text = "Select All";
            this.SelectAll.UseVisualStyleBackColor = true;
            this.SelectAll.Click += new System.EventHandler(this.SelectAll_Click);
            // 
            // lblSelType
            // 
            this.lblSelType.AutoSize = true;
            this.lblSelType.Location = new System.Drawing.Point(16, 16);
            this.lblSelType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSelType.Name = "lblSelType";
            this.lblSelType.Size = new System.Drawing.Size(198, 17);
            this.lblSelType.TabIndex = 7;
            this.lblSelType.Text = "Select environment to restore:";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(536, 16);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(501, 16);
            this.lblStatus.TabIndex = 8;
            // 
            // Id
            // 
            this.Id.DataPropertyName = "Id";
            this.Id.HeaderText = "Id";
            this.Id.Name = "Id";
            this.Id.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Id.Visible = false;
            this.Id.Width = 20;
            // 
            // FilePath
            // 
            this.FilePath.DataPropertyName = "FilePath";
            this.FilePath.HeaderText = "FilePath";
            this.FilePath.Name = "FilePath";
            this.FilePath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.FilePath.Visible = false;
            // 
            // CbCol
            // 
            this.CbCol.DataPropertyName = "CbCol";
            this.CbCol.FalseValue = "false";
            this.CbCol.HeaderText = "";
            this.CbCol.Name = "CbCol";
            this.CbCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.CbCol.ThreeState = true;
            this.CbCol.ToolTipText = "Select events to restore";
            this.CbCol.TrueValue = "true";
            this.CbCol.Width = 30;
            // 
            // DateStart
            // 
            this.DateStart.DataPropertyName = "DateStart";
            dataGridViewCellStyle1.Format = "g";
            dataGridViewCellStyle1.NullValue = null;
            this.DateStart.DefaultCellStyle = dataGridViewCellStyle1;
            this.DateStart.HeaderText = "Start Date";
            this.DateStart.Name = "DateStart";
            this.DateStart.ReadOnly = true;
            this.DateStart.Width = 125;
            // 
            // DateLast
            // 
            this.DateLast.DataPropertyName = "DateLast";
            dataGridViewCellStyle2.Format = "d";
            dataGridViewCellStyle2.NullValue = null;
            this.DateLast.DefaultCellStyle = dataGridViewCellStyle2;
            this.DateLast.HeaderText = "LastDate";
            this.DateLast.Name = "DateLast";
            this.DateLast.ReadOnly = true;
            this.DateLast.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DateLast.Visible = false;
            this.DateLast.Width = 75;
            // 
            // Title
            // 
            this.Title.DataPropertyName = "Title";
            this.Title.HeaderText = "Subject";
            this.Title.Name = "Title";
            this.Title.ReadOnly = true;
            this.Title.Width = 560;
            // 
            // DateDeleted
            // 
            this.DateDeleted.DataPropertyName = "DateDeleted";
            dataGridViewCellStyle3.Format = "d";
            dataGridViewCellStyle3.NullValue = null;
            this.DateDeleted.DefaultCellStyle = dataGridViewCellStyle3;
            this.DateDeleted.HeaderText = "Deleted";
            this.DateDeleted.Name = "DateDeleted";
            this.DateDeleted.ReadOnly = true;
            this.DateDeleted.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // IsFileEnrcypted
            // 
            this.IsFileEnrcypted.DataPropertyName = "IsFileEnrcypted";
            this.IsFileEnrcypted.FalseValue = "false";
            this.IsFileEnrcypted.HeaderText = "2IsFileEnrcypted";
            this.IsFileEnrcypted.Name = "IsFileEnrcypted";
            this.IsFileEnrcypted.ThreeState = true;
            this.IsFileEnrcypted.TrueValue = "true";
            this.IsFileEnrcypted.Visible = false;
            // 
            // MainEventsRestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1055, 736);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblSelType);
            this.Controls.Add(this.RestoreEvents);
            this.Controls.Add(this.DeselectAll);
            this.Controls.Add(this.SelectAll);
            this.Controls.Add(this.EventsType);
            this.Controls.Add(this.eventsGridView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "MainEventsRestForm";
            this.Text = "AweSync Events Restorer";
            this.Load += new System.EventHandler(this.MainEventsRestForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.eventsGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataGridView eventsGridView;
        private System.Windows.Forms.ComboBox EventsType;
        private System.Windows.Forms.Button RestoreEvents;
        private System.Windows.Forms.Button DeselectAll;
        private System.Windows.Forms.Button SelectAll;
        private System.Windows.Forms.Label lblSelType;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn Id;
        private System.Windows.Forms.DataGridViewTextBoxColumn FilePath;
        private System.Windows.Forms.DataGridViewCheckBoxColumn CbCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn DateStart;
        private System.Windows.Forms.DataGridViewTextBoxColumn DateLast;
        private System.Windows.Forms.DataGridViewTextBoxColumn Title;
        private System.Windows.Forms.DataGridViewTextBoxColumn DateDeleted;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsFileEnrcypted;
    }
}
