/*
 * Main window of UploadStudio: it stores itself in the static DefaultForm and hands the button,
 * menu and grid actions to the static Logic class. Closing the window is cancelled and routed
 * through Logic.InitiateExit until AllowQuit is true.
 */
using System;
using System.Windows.Forms;

namespace UploadStudio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set in the constructor, so it refers to the last MainForm built; the tests reach the
        /// running window through it.
        /// </summary>
        public static MainForm DefaultForm;

        /// <summary>
        /// Until Logic.InitiateExit sets it, closing the window asks first.
        /// </summary>
        public bool AllowQuit = false;

        public MainForm()
        {
            InitializeComponent();
            DefaultForm = this;
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            Logic.ApplicationStarted();
        }

        private void AddFile(string provider)
        {
            using (var dialog = new OpenFileDialog { Title = "Add a file for " + provider })
            {
                // A cancelled dialog queues nothing; null goes where a replacing upload passes the
                // id of the video to replace.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Logic.AddToQueue(dialog.FileName, provider, null);
            }
        }

        private void btnAddVimeo_Click(object sender, EventArgs e)
        {
            AddFile("Vimeo");
        }

        private void btnAddYouTube_Click(object sender, EventArgs e)
        {
            AddFile("YouTube");
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (dataGrid.CurrentRow != null)
                Logic.OpenEdit(dataGrid.CurrentRow);
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the column header, which has no row to edit.
            if (e.RowIndex >= 0)
                Logic.OpenEdit(dataGrid.Rows[e.RowIndex]);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            var row = dataGrid.CurrentRow;

            // The grid row is removed only when Logic returns true for removing its queue entry,
            // so grid and queue stay in step.
            if (row != null && Logic.RemoveFromQueue(row))
                dataGrid.Rows.Remove(row);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            Logic.StartUpload();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Logic.StopUpload();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Logic.InitiateExit();
        }

        private void logOutAndExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Logic.InitiateExit(true);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (AllowQuit)
                return;

            e.Cancel = true;
            // BeginInvoke runs InitiateExit after this event has returned, so Logic decides about
            // quitting outside the cancelled close.
            BeginInvoke((MethodInvoker)(() => Logic.InitiateExit()));
        }
    }
}
