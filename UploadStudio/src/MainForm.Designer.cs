namespace UploadStudio
{
    partial class MainForm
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
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logOutAndExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startUploadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopUploadsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnAddVimeo = new System.Windows.Forms.ToolStripButton();
            this.btnAddYouTube = new System.Windows.Forms.ToolStripButton();
            this.btnEdit = new System.Windows.Forms.ToolStripButton();
            this.btnRemove = new System.Windows.Forms.ToolStripButton();
            this.btnStart = new System.Windows.Forms.ToolStripButton();
            this.btnStop = new System.Windows.Forms.ToolStripButton();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.uploadsToolStripMenuItem});
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logOutAndExitToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Text = "&File";
            this.logOutAndExitToolStripMenuItem.Text = "&Log out and exit";
            this.logOutAndExitToolStripMenuItem.Click += new System.EventHandler(this.logOutAndExitToolStripMenuItem_Click);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            this.uploadsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startUploadsToolStripMenuItem,
            this.stopUploadsToolStripMenuItem});
            this.uploadsToolStripMenuItem.Text = "&Uploads";
            this.startUploadsToolStripMenuItem.Text = "&Start uploads";
            this.startUploadsToolStripMenuItem.Click += new System.EventHandler(this.btnStart_Click);
            this.stopUploadsToolStripMenuItem.Enabled = false;
            this.stopUploadsToolStripMenuItem.Text = "S&top uploads";
            this.stopUploadsToolStripMenuItem.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddVimeo,
            this.btnAddYouTube,
            this.btnEdit,
            this.btnRemove,
            this.btnStart,
            this.btnStop});
            this.btnAddVimeo.Image = global::UploadStudio.Properties.Resources.plus_4x;
            this.btnAddVimeo.Text = "Vimeo";
            this.btnAddVimeo.ToolTipText = "Add a file for Vimeo";
            this.btnAddVimeo.Click += new System.EventHandler(this.btnAddVimeo_Click);
            this.btnAddYouTube.Image = global::UploadStudio.Properties.Resources.plus_4x;
            this.btnAddYouTube.Text = "YouTube";
            this.btnAddYouTube.ToolTipText = "Add a file for YouTube";
            this.btnAddYouTube.Click += new System.EventHandler(this.btnAddYouTube_Click);
            this.btnEdit.Image = global::UploadStudio.Properties.Resources.cog_4x;
            this.btnEdit.Text = "Edit";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            this.btnRemove.Image = global::UploadStudio.Properties.Resources.minus_4x;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            this.btnStart.Image = global::UploadStudio.Properties.Resources.chevron_right_4x;
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.btnStop.Enabled = false;
            this.btnStop.Image = global::UploadStudio.Properties.Resources.media_pause_4x;
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGrid.ColumnCount = 4;
            this.dataGrid.Columns[0].HeaderText = "Server";
            this.dataGrid.Columns[1].HeaderText = "Title";
            this.dataGrid.Columns[2].HeaderText = "File";
            this.dataGrid.Columns[3].HeaderText = "Progress";
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.ReadOnly = true;
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellDoubleClick);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.lblStatus.Text = "Ready.";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(760, 420);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Text = "Contoso Upload Studio";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
        }

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logOutAndExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uploadsToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem startUploadsToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem stopUploadsToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnAddVimeo;
        private System.Windows.Forms.ToolStripButton btnAddYouTube;
        private System.Windows.Forms.ToolStripButton btnEdit;
        private System.Windows.Forms.ToolStripButton btnRemove;
        public System.Windows.Forms.ToolStripButton btnStart;
        public System.Windows.Forms.ToolStripButton btnStop;
        public System.Windows.Forms.DataGridView dataGrid;
        private System.Windows.Forms.StatusStrip statusStrip;
        public System.Windows.Forms.ToolStripStatusLabel lblStatus;
    }
}
