/*
 * Coordinates a desktop tool that signs into Vimeo and YouTube, keeps a persisted queue of video
 * files, mirrors that queue in a grid and uploads items one at a time on a background worker.
 * ApplicationStarted has to run first: it loads settings, logs in, loads the queue, fills the grid
 * and attaches the worker handlers. Grid rows map to queue items through Links, which
 * RefillQueueUI rebuilds. StartUpload starts the worker. Each pass uploads the first unfinished
 * item, and the completion handler then saves and either starts another pass or stops. The UI
 * thread and the worker share UploadQueue, which is locked on add, remove and the worker's scan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using RedCorners.Vimeo;
using RedCorners.YouTube;

namespace UploadStudio
{
    public static class Logic
    {
        #region Variables

        /// <summary>
        /// Queue order is upload order, because the worker always takes the first unfinished entry.
        /// </summary>
        public static List<UploadInformation> UploadQueue = new List<UploadInformation>();
        public static VimeoClient vc;
        public static YouTubeClient yc;
        /// <summary>
        /// This is a relative path, so it resolves against the current working directory.
        /// </summary>
        public static string QUEUE_FILENAME = "queue.dat";

        /// <summary>
        /// StartUpload sets this and StopUpload clears it. RunWorkerCompleted reads it to decide
        /// whether to start another pass.
        /// </summary>
        public static bool UploaderActive = false;
        public static string Log = "";
        /// <summary>
        /// Logs gets every status line plus the clients' verbose lines, while Log gets only status
        /// lines. Both are appended on the UI thread.
        /// </summary>
        public static List<string> Logs = new List<string>();

        /// <summary>
        /// Edit, remove and row refresh look up the queue item for a grid row here.
        /// </summary>
        public static Dictionary<DataGridViewRow, UploadInformation> Links = new Dictionary<DataGridViewRow, UploadInformation>();
        /// <summary>
        /// There is a single worker, so at most one upload runs at a time.
        /// </summary>
        public static BackgroundWorker Worker = new BackgroundWorker();

        #endregion

        #region Login

        /// <summary>
        /// Exchanges a pasted code for a client. If the call throws, or returns no user, control
        /// falls back to the parameterless overload, which tries the stored token and then prompts
        /// again.
        /// </summary>
        public static void VimeoLogin(String newAccessCode)
        {
            var loggedIn = false;
            try
            {
                vc = VimeoClient.Authorize(newAccessCode, Constants.GetVimeoAPIKey(), Constants.GetVimeoAPISecret(), Constants.GetVimeoRedirectURL(), "https://api.vimeo.com");

                if (vc.User != null)
                {
                    loggedIn = true;
                }

                SetStatus("Logged in to Vimeo as " + vc.User["name"].ToString());

                // The parameterless overload passes this stored token to ReAuthorize on the next
                // start.
                Settings.Default.VimeoAccessCode = vc.AccessToken;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                SetStatus(ex.Message);
            }
            if (!loggedIn)
            {
                VimeoLogin();
            }
        }

        /// <summary>
        /// Tries the stored token first. On any failure it shows the login form with the
        /// authorization URL, and OK feeds the pasted code back into the other overload. Cancel
        /// ends the attempt.
        /// </summary>
        public static void VimeoLogin()
        {
            try
            {
				vc = VimeoClient.ReAuthorize(Settings.Default.VimeoAccessCode, Constants.GetVimeoAPIKey(), Constants.GetVimeoAPISecret(), Constants.GetVimeoRedirectURL(), "https://api.vimeo.com");

                SetStatus("Logged in to Vimeo as " + vc.User["name"].ToString());
            }
            catch
            {
                try
                {
				    var form = new VimeoLoginForm();
				    form.txtUrl.Text = VimeoClient.GetAuthURL(Constants.GetVimeoAPIKey(), null, Constants.GetVimeoRedirectURL(), "https://api.vimeo.com");

				    var result = form.ShowDialog();

				    if (result == DialogResult.OK)
				    {
					    VimeoLogin(form.txtAccessCode.Text.Trim());
				    }
                }
                catch (Exception ex)
                {
                    // Errors from the form or from the nested login are shown, and then the whole
                    // sequence starts again.
                    MessageBox.Show("Error: " + ex.Message);
                    VimeoLogin();
                }
            }
        }

        /// <summary>
        /// Only the stored token is cleared; vc stays in memory.
        /// </summary>
        public static void VimeoLogout()
        {
			Settings.Default.VimeoAccessCode = "";
			Settings.Default.Save();
        }

        public static void YouTubeLogin(String newAccessCode)
        {
            var loggedIn = false;
            try
            {
                yc = YouTubeClient.Authorize(newAccessCode, Constants.GetYouTubeAPIKey(), Constants.GetYouTubeAPISecret(), Constants.GetYouTubeRedirectURL());

                if (yc.DisplayName != null)
                {
                    loggedIn = true;
                }

                SetStatus("Logged in to YouTube as " + yc.DisplayName);
                // The parameterless overload passes this refresh token to ReAuthorize.
                Settings.Default.YouTubeRefreshToken = yc.RefreshToken;
                Settings.Default.Save();
                // loggedIn is already true at this point, so if fetching the categories throws,
                // the catch reports it and no retry follows.
                yc.FillCategories("us");
            }
            catch (Exception ex)
            {
                SetStatus(ex.Message);
            }
            if (!loggedIn)
            {
                YouTubeLogin();
            }
        }

        public static void YouTubeLogin()
        {
            try
            {
                yc = YouTubeClient.ReAuthorize(Settings.Default.YouTubeRefreshToken, Constants.GetYouTubeAPIKey(), Constants.GetYouTubeAPISecret(), Constants.GetYouTubeRedirectURL());

                SetStatus("Logged in to YouTube as " + yc.DisplayName);
                yc.FillCategories("us");
            }
            catch
            {
                try
                {
                    var form = new YouTubeLoginForm();
                    form.txtUrl.Text = YouTubeClient.GetAuthURL(Constants.GetYouTubeAPIKey(), "urn:ietf:wg:oauth:2.0:oob");

                    var result = form.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        YouTubeLogin(form.txtAccessCode.Text.Trim());
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    YouTubeLogin();
                }
            }
        }

        #endregion

        #region Queue

        /// <summary>
        /// FileMode.Create truncates the file, so every call rewrites the whole queue.
        /// </summary>
        public static void SaveQueue()
        {
            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(QUEUE_FILENAME, FileMode.Create, FileAccess.Write, FileShare.None);
            formatter.Serialize(stream, UploadQueue);
            stream.Close();
        }

        /// <summary>
        /// If the file is missing, or cannot be deserialized, the in-memory queue is left
        /// unchanged.
        /// </summary>
        public static void LoadQueue()
        {
            if (!File.Exists(QUEUE_FILENAME))
            {
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(QUEUE_FILENAME, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                UploadQueue = (List<UploadInformation>)formatter.Deserialize(stream);
            }
            catch (Exception)
            {
                MessageBox.Show("Error loading the upload queue.");
            }
            stream.Close();
        }

        /// <summary>
        /// A path that does not exist is ignored silently. The provider is matched
        /// case-insensitively, so "YouTube" becomes "youtube", and videoid is used only for Vimeo.
        /// </summary>
        public static void AddToQueue(String filename, String provider, String videoid)
        {
			if (!File.Exists(filename))
			{
				return;
			}

            provider = provider.ToLower();
			UploadInformation newInfo = null;
			if (provider == "vimeo")
			{
				newInfo = new VimeoUploadInformation();
				((VimeoUploadInformation)newInfo).videoid = videoid;
			}
			else if (provider == "youtube")
			{
				newInfo = new YouTubeUploadInformation();
			}

			if (newInfo == null)
			{
				MessageBox.Show("Provider not implemented.");
				return;
			}

			var fileInfo = new FileInfo(filename);
			newInfo.Path = filename;
			// FileInfo.Name keeps the extension, so "C:\clips\intro.mp4" gets the title
			// "intro.mp4".
			newInfo.Title = fileInfo.Name;
			newInfo.Description = "";
			// YouTube items also carry the title in their Meta.
			if (newInfo is YouTubeUploadInformation youTubeInfo)
				youTubeInfo.Meta.Title = newInfo.Title;

			lock (UploadQueue)
				UploadQueue.Add(newInfo);
			RefillQueueUI();
			SaveQueue();
			SetStatus(String.Format("Added file {0} for provider {1}.", newInfo.Title, provider));
        }

        /// <summary>
        /// Rebuilds one row per item in queue order, so row index equals queue index. It touches
        /// grid controls and has to run on the UI thread.
        /// </summary>
        public static void RefillQueueUI()
        {
            var rows = MainForm.DefaultForm.dataGrid.Rows;
            rows.Clear();
			Links.Clear();

            foreach (var info in UploadQueue)
            {
                var gridObject = info.GetGridObject();
                rows.Add(gridObject.GetRowData());
                // The row just added is the last one. The grid object keeps it so that UpdateRow
                // can write into it later.
                gridObject.Row = rows[rows.Count - 1];
				
				Links.Add(gridObject.Row, info);
            }
        }

		/// <summary>
		/// Updates existing rows in place. Items added since the last RefillQueueUI get no row
		/// here.
		/// </summary>
		public static void UpdateQueueUI()
		{
			foreach (DataGridViewRow row in Links.Keys)
			{
				var info = Links[row].GetGridObject();
				info.UpdateRow();
			}
		}

        public static void StartUpload()
        {
            UploaderActive = true;

			// If a pass is still running, no second run starts. The completion handler chains the
			// next pass because the flag is already true.
			if (!Worker.IsBusy)
			{
				Worker.RunWorkerAsync();
			}

            UpdateStartStopUI();
        }

        /// <summary>
        /// CancelAsync is only a request and the current Upload call keeps running. The chain ends
        /// because UploaderActive is false when RunWorkerCompleted runs.
        /// </summary>
        public static void StopUpload()
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }

            UploaderActive = false;

            UpdateStartStopUI();
        }

        public static void UpdateStartStopUI()
        {
            MainForm.DefaultForm.btnStart.Enabled = !UploaderActive;
            MainForm.DefaultForm.startUploadsToolStripMenuItem.Enabled = !UploaderActive;
            MainForm.DefaultForm.btnStop.Enabled = UploaderActive;
            MainForm.DefaultForm.stopUploadsToolStripMenuItem.Enabled = UploaderActive;
        }

        /// <summary>
        /// Runs on the worker thread. Upload runs outside the lock, so the queue can change
        /// meanwhile.
        /// </summary>
        private static void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            UploadInformation nextUploadInfo = null;
            lock (UploadQueue)
            {
                foreach (var info in UploadQueue)
                {
                    if (!info.IsFinished() && !info.Done)
                    {
                        nextUploadInfo = info;
                        break;
                    }
                }
            }

            // Records which item this pass attempted, so the completion handler can tell whether
            // it is still unfinished.
            e.Result = nextUploadInfo;
			if (nextUploadInfo != null)
			{
				nextUploadInfo.Upload();
			}
        }

        /// <summary>
        /// Runs on the UI thread. It rescans the queue the same way DoWork does. For a queue A, B:
        /// if A finished, the next item is B, which differs from Result, so another pass starts. If
        /// A is still unfinished, the next item is A, which equals Result, so the uploader stops.
        /// </summary>
        private static void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
			UpdateQueueUI();

            UploadInformation nextUploadInfo = null;
            foreach (var info in UploadQueue)
            {
                if (!info.IsFinished() && !info.Done)
                {
                    nextUploadInfo = info;
                    break;
                }
            }

            // Saving after every pass keeps the stored item states current.
            SaveQueue();

            if (e.Error != null)
                SetStatus(e.Error.Message);

            // e.Error is tested before e.Result, because reading Result after a failed run
            // rethrows the error.
            if (!UploaderActive)
            {
                // Currently idle.
                SetStatus("Ready.");
            }
			// An item that is still unfinished after its turn failed, so the queue stops there.
			else if (nextUploadInfo == null || e.Error != null || nextUploadInfo == e.Result)
			{
				StopUpload();
			}
            else
            {
                Worker.RunWorkerAsync();
            }
        }

		/// <summary>
		/// On each progress report from the worker, refreshes the rows and saves the queue.
		/// </summary>
		private static void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			UpdateQueueUI();
			SaveQueue();
		}

        #endregion
		
		#region Application

		/// <summary>
		/// No is the default button. With logout, only the Vimeo token is cleared.
		/// </summary>
		public static void InitiateExit(bool logout=false)
		{
			var result = MessageBox.Show("Do you want to quit Contoso Upload Studio?", "Contoso Upload Studio",
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);


			if (result == DialogResult.Yes)
			{
				if (logout)
				{
					VimeoLogout();
				}
				// StopUpload only requests cancellation, so the queue is saved with the item
				// states as they are at this moment.
				StopUpload();
				SaveQueue();
				MainForm.DefaultForm.AllowQuit = true;
				Application.Exit();
			}
		}

		/// <summary>
		/// Settings load before any login uses Constants. The verbose callbacks are set before
		/// login so that login messages are captured. The handlers are attached last, so
		/// StartUpload depends on this having run.
		/// </summary>
		public static void ApplicationStarted()
		{
			Constants.LoadSettings();
			YouTubeClient.VerboseCallback = YouTubeLog;
			VimeoClient.VerboseCallback = VimeoLog;

			VimeoLogin();
			YouTubeLogin();

			LoadQueue();
            RefillQueueUI();

			Worker.WorkerSupportsCancellation = true;
			Worker.WorkerReportsProgress = true;
			Worker.DoWork += Worker_DoWork;
			Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			Worker.ProgressChanged += Worker_ProgressChanged;
		}
		
		/// <summary>
		/// Invoke runs the body on the UI thread and blocks the caller until it finishes, so the
		/// worker can call this.
		/// </summary>
		public static void SetStatus(String log)
		{
			MainForm.DefaultForm.Invoke((MethodInvoker)delegate
			{
				// The time format comes from the current culture.
				log = String.Format("[{0}] {1}", DateTime.Now.ToShortTimeString(), log);
				MainForm.DefaultForm.lblStatus.Text = log;
                Logs.Add(log);
                Trace.WriteLine(log);
                Log += log + "\n";
			});
		}

		/// <summary>
		/// Vimeo verbose lines go only to Logs, not to the label or to Log.
		/// </summary>
		public static void VimeoLog(String log)
		{
			MainForm.DefaultForm.Invoke((MethodInvoker)delegate
			{
				log = String.Format("[{0}] <Vimeo> {1}", DateTime.Now.ToShortTimeString(), log);
				Logs.Add(log);
			});
		}

		public static void YouTubeLog(String log)
		{
			MainForm.DefaultForm.Invoke((MethodInvoker)delegate
			{
				log = String.Format("[{0}] <YouTube> {1}", DateTime.Now.ToShortTimeString(), log);
				Logs.Add(log);
			});
		}

		#endregion

        #region UI

		/// <summary>
		/// Dispatches on the lowercased server name. The cast assumes the item is the matching
		/// subclass. The queue is saved even when the dialog is cancelled.
		/// </summary>
		public static void OpenEdit(DataGridViewRow row)
		{
			var info = Links[row];
			var provider = info.GetServer().ToLower();
			var successfulEdit = false;
			if (provider == "vimeo")
			{
				var form = new VimeoEditForm((VimeoUploadInformation)info);
				var result = form.ShowDialog();

				if (result == DialogResult.OK)
				{
					successfulEdit = true;
				}
			}
			else if (provider == "youtube")
			{
				var form = new YouTubeEditForm((YouTubeUploadInformation)info);
				var result = form.ShowDialog();

				if (result == DialogResult.OK)
				{
					successfulEdit = true;
				}
			}
			else
			{
				MessageBox.Show("Provider not implemented.");
			}

			if (successfulEdit)
			{
				UpdateQueueUI();
			}

			SaveQueue();
		}

        /// <summary>
        /// After confirmation, removes the item from the queue and from Links. The grid row itself
        /// stays, and true tells the caller that the removal happened.
        /// </summary>
        public static bool RemoveFromQueue(DataGridViewRow row)
        {
			var answer = MessageBox.Show(
			String.Format("Are you sure you want to cancel uploading {0} to {1}?", Links[row].Title, Links[row].GetServer()), 
				"Contoso Uploader", MessageBoxButtons.YesNo);
			if (answer != DialogResult.Yes)
			{
				return false;
			}

            lock (UploadQueue)
                UploadQueue.Remove(Links[row]);
			Links.Remove(row);

            SaveQueue();
            return true;
        }

        #endregion
    }
}
