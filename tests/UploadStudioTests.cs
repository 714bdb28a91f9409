/*
 * Drives the real UploadStudio window and Logic against the local API server. The first test
 * instance saves a Vimeo access code and a YouTube refresh token in Settings, moves the queue file
 * to a temp path and runs MainForm on an STA thread of its own; every instance then clears the
 * queue and grid on that thread. Calls that touch the queue, grid or worker go through
 * form.Invoke, and waits poll with a one-minute limit. The tests cover metadata and content per
 * server, resuming a saved queue, stopping, and a failed upload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using RedCorners;
using RedCorners.YouTube;
using UploadStudio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A real MainForm and Logic, signed in to the stand-in with saved tokens, on a UI thread of
    /// their own for the whole test run.
    /// </summary>
    [Collection("stand-in")]
    public class UploadStudioTests
    {
        /// <summary>
        /// Static so that the window started by the first test instance serves every later one,
        /// since xUnit builds a new instance for each test.
        /// </summary>
        static MainForm form;
        readonly StandIn standIn;

        public UploadStudioTests(StandIn standIn)
        {
            this.standIn = standIn;

            if (form == null)
            {
                // Saved before the window starts, so they are in place when MainForm_Shown calls
                // Logic.ApplicationStarted.
                Settings.Default.VimeoAccessCode = standIn.VimeoToken();
                Settings.Default.YouTubeRefreshToken = YouTubeClient.Authorize(standIn.Code("/o/oauth2/auth"), "id", "secret", "urn:ietf:wg:oauth:2.0:oob").RefreshToken;
                // A random name gives this run a queue file of its own in the temp folder.
                Logic.QUEUE_FILENAME = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");

                var thread = new Thread(() => Application.Run(new MainForm()));
                // Windows Forms needs a single-threaded apartment; a background thread does not
                // keep the process alive once the tests end.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                // Logic.yc being set is taken as the sign that start-up finished; DefaultForm is
                // read only after that.
                WaitUntil(() => Logic.yc != null);

                form = MainForm.DefaultForm;
            }

            // Runs for every test, so each one starts with an empty queue and grid.
            OnWindow(() =>
            {
                Logic.UploadQueue.Clear();
                Logic.RefillQueueUI();
            });
        }

        static T OnWindow<T>(Func<T> action)
        {
            // Invoke blocks until the window's thread has run the call, then hands back its
            // result.
            return (T)form.Invoke(action);
        }

        static void OnWindow(Action action)
        {
            form.Invoke(action);
        }

        /// <summary>
        /// Waits a minute at most, so that a dialog that nobody answers fails the test.
        /// </summary>
        static void WaitUntil(Func<bool> done)
        {
            // 1200 rounds of 50 ms make the one-minute limit.
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < 1200, "timed out");
                Thread.Sleep(50);
            }
        }

        static void UploadAll()
        {
            OnWindow(Logic.StartUpload);

            // The flag and the BackgroundWorker are read together on the window's thread, and both
            // must show the run is over.
            WaitUntil(() => OnWindow(() => !Logic.UploaderActive && !Logic.Worker.IsBusy));
        }

        /// <summary>
        /// The last video URI or id that the status line reported for this title.
        /// </summary>
        static string Uploaded(string title)
        {
            // Keeps the last matching log line; with no match Last throws
            // InvalidOperationException, which fails the test.
            return OnWindow(() => Logic.Logs.Select(l => Regex.Match(l, "Upload " + title + @" completed\. (?:URL|ID): (\S+)"))
                .Last(m => m.Success).Groups[1].Value);
        }

        /// <summary>
        /// The stand-in's view of the YouTube video that the status line reported for this title.
        /// </summary>
        Dictionary<string, object> YouTubeVideo(string title)
        {
            // Asks for the video by the id from the status line, using the YouTube client's
            // current access token, and returns the first item.
            return (Dictionary<string, object>)((System.Collections.IList)standIn.Get("/youtube/v3/videos?id=" + Uploaded(title), Logic.yc.AccessToken)["items"])[0];
        }

        [Fact]
        public void QueuedFilesUploadToEachServerWithTheirMetadata()
        {
            string vimeoFile = StandIn.NewFile(600000), youTubeFile = StandIn.NewFile(500000), replacement = StandIn.NewFile(3000);
            string unedited = StandIn.NewFile(300000);
            string token = Settings.Default.VimeoAccessCode;
            var old = Logic.vc.GetTicket(null);
            // Uploads a small Vimeo video first; the last segment of its URI is queued below as
            // the id of the video to replace.
            string replaced = Logic.vc.Upload(StandIn.NewFile(1000), old, 262144, 1, 0);

            OnWindow(() =>
            {
                Logic.AddToQueue(vimeoFile, "Vimeo", null);
                Logic.AddToQueue(youTubeFile, "YouTube", null);
                Logic.AddToQueue(replacement, "Vimeo", replaced.Split('/').Last());
                Logic.AddToQueue(unedited, "YouTube", null);
            });
            // These entries are changed after AddToQueue and before StartUpload, so the uploads
            // send these values.
            var vimeo = (VimeoUploadInformation)Logic.UploadQueue[0];
            vimeo.ChunkSize = 262144;
            vimeo.Title = "Vimeo clip";
            vimeo.Tags = "a,b";
            vimeo.PrivacyView = "nobody";
            var youTube = (YouTubeUploadInformation)Logic.UploadQueue[1];
            youTube.ChunkSize = 262144;
            youTube.Meta = new YouTubeMetadata { Title = "YouTube clip", Tags = "c", PrivacyStatus = "unlisted" };
            // Before the start the progress is below zero, which GetRowData shows as Queued.
            Assert.Equal("Queued", form.dataGrid.Rows[1].Cells[3].Value);

            UploadAll();

            // All four rows, the unedited and the replacing uploads included, must read Done, and
            // the Start button is back once the run ends.
            Assert.Equal(new[] { "Done", "Done", "Done", "Done" }, OnWindow(() => form.dataGrid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[3].Value).ToArray()));
            Assert.True(OnWindow(() => form.btnStart.Enabled && !form.btnStop.Enabled));

            var video = standIn.Get(Uploaded("Vimeo clip"), token);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(vimeoFile)), video["md5"]);
            Assert.Equal("nobody", ((Dictionary<string, object>)video["privacy"])["view"]);
            Assert.Equal(2, ((System.Collections.ICollection)video["tags"]).Count);

            var item = YouTubeVideo("YouTube clip");
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(youTubeFile)), item["md5"]);
            Assert.Equal("YouTube clip", ((Dictionary<string, object>)item["snippet"])["title"]);
            Assert.Equal("unlisted", ((Dictionary<string, object>)item["status"])["privacyStatus"]);
            // Each upload's progress stays its own, and an unedited one keeps its file name.
            Assert.Equal(500000, youTube.Feedback.ContentSize);
            Assert.Equal(Path.GetFileName(unedited), ((Dictionary<string, object>)YouTubeVideo(Path.GetFileName(unedited))["snippet"])["title"]);

            // The replacing upload must report the URI of the video it replaced, whose content now
            // matches the new file.
            Assert.Equal(replaced, Uploaded(Path.GetFileName(replacement)));
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(replacement)), standIn.Get(replaced, token)["md5"]);
        }

        [Fact]
        public void SavedQueueResumesFromWhatTheServerHolds()
        {
            string file = StandIn.NewFile(800000);
            OnWindow(() => Logic.AddToQueue(file, "Vimeo", null));
            var info = (VimeoUploadInformation)Logic.UploadQueue[0];
            info.ChunkSize = 262144;
            info.Ticket = Logic.vc.GetTicket(null);
            // Sends the first 300000 of 800000 bytes so the server already holds a part, and
            // records the same point in Feedback.
            standIn.Put(info.Ticket.UploadLinkSecure, File.ReadAllBytes(file).Take(300000).ToArray(), 0, 800000);
            info.Feedback = new VerifyFeedback { LastByte = 300000, ContentSize = 800000 };

            OnWindow(() =>
            {
                // Saving, clearing and loading takes the entry through the queue file; 300000 of
                // 800000 is 37.5%, which the 0 format rounds to 38%.
                Logic.SaveQueue();
                Logic.UploadQueue.Clear();
                Logic.LoadQueue();
                Logic.RefillQueueUI();
            });
            Assert.Equal("38%", form.dataGrid.Rows[0].Cells[3].Value);

            var progress = new List<int>();
            ProgressChangedEventHandler record = (sender, e) => progress.Add(e.ProgressPercentage);
            Logic.Worker.ProgressChanged += record;
            UploadAll();
            Logic.Worker.ProgressChanged -= record;

            // From 300000 one 262144 chunk reaches 562144, 70% of 800000, and the last part
            // reaches 100%; a restart from zero would report other values.
            Assert.Equal(new[] { 70, 100 }, progress);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(file)), standIn.Get(Uploaded(Path.GetFileName(file)), Settings.Default.VimeoAccessCode)["md5"]);
        }

        [Fact]
        public void StopLetsTheCurrentUploadFinishAndStartsNoOther()
        {
            OnWindow(() =>
            {
                Logic.AddToQueue(StandIn.NewFile(1000), "Vimeo", null);
                Logic.AddToQueue(StandIn.NewFile(2000), "Vimeo", null);
                // Stop follows Start within the same call on the window, so the first upload is
                // under way and the second is never begun.
                Logic.StartUpload();
                Logic.StopUpload();
            });

            WaitUntil(() => OnWindow(() => !Logic.Worker.IsBusy));

            Assert.Equal(new[] { true, false }, Logic.UploadQueue.Select(i => i.Done));
            Assert.EndsWith("Ready.", form.lblStatus.Text);
        }

        [Fact]
        public void AFailedUploadStopsTheQueueInsteadOfRetrying()
        {
            string file = StandIn.NewFile(1000);
            OnWindow(() => Logic.AddToQueue(file, "Vimeo", null));
            // Deleting the file after it is queued makes its upload fail.
            File.Delete(file);

            UploadAll();

            Assert.False(Logic.UploadQueue[0].Done);
            // A single error line shows the upload was tried once and the queue stopped there.
            Assert.Single(OnWindow(() => Logic.Logs.Where(l => l.Contains("Error in uploading " + Path.GetFileName(file))).ToList()));
        }
    }
}
