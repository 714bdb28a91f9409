/*
 * Holds one file queued for upload to YouTube and runs that upload through the shared Logic.yc
 * client. Upload passes the stored session Url, chunk settings and LastByte to the client. When a
 * video id comes back, it applies the stored metadata and marks the task done. UploadCallback
 * keeps the latest feedback and reports a percentage to Logic.Worker, and GetProgress and
 * IsFinished both work from that feedback.
 */
namespace UploadStudio
{
    using RedCorners;
    using RedCorners.YouTube;
    using System;
    using System.IO;

    [Serializable]
    public class YouTubeUploadInformation : UploadInformation
    {
        /// <summary>
        /// The constructor copies this object's Title and Description into the base, so replacing
        /// them has to go through Meta to keep both in step.
        /// </summary>
        private YouTubeMetadata meta = new YouTubeMetadata();
        public string Url;
        /// <summary>
        /// 7 MiB per chunk, so a 70 MiB file goes up in ten chunks.
        /// </summary>
        public int ChunkSize = 1024 * 1024 * 7;
        public int MaxAttempts = 20;
        public VerifyFeedback Feedback;
        /// <summary>
        /// Passed to the client as the starting byte offset; nothing in this class changes it.
        /// </summary>
        public long LastByte;

        public YouTubeUploadInformation()
        {
            base.Title = meta.Title;
            base.Description = meta.Description;
        }

        public override string GetServer()
        {
            return "YouTube";
        }

        public override void Upload()
        {
            try
            {
                Logic.SetStatus("Uploading " + base.Path);
                FileInfo info = new FileInfo(base.Path);
                // The callback is set on the shared client, so progress goes to whichever task set
                // it last.
                Logic.yc.UploadCallback = UploadCallback;
                if (this.Url == null)
                {
                    // A session URL is requested only when none is stored, and later calls reuse
                    // it.
                    this.Url = Logic.yc.GetUploadSessionUrl(info);
                }
                string video_id = Logic.yc.Upload(base.Path, this.Url, this.ChunkSize, this.MaxAttempts, this.LastByte, true);
                // An empty id reports nothing and leaves Done false. Null reports an error. Any
                // other id gets metadata applied.
                if (video_id != "")
                {
                    if (video_id == null)
                    {
                        Logic.SetStatus("Error in uploading " + base.Path);
                    }
                    else
                    {
                        Logic.SetStatus(string.Format("Upload {0} completed. ID: {1}", base.Title, video_id));
                        this.SetMetadata(video_id);
                        Logic.SetStatus(string.Format("Task {0} completed.", base.Title));
                        // SetMetadata catches its own errors, so a metadata failure still marks
                        // the task done.
                        base.Done = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Logic.SetStatus(string.Format("Error in uploading {0}: {1}", base.Title, exception.Message));
            }
        }

        public void UploadCallback(VerifyFeedback feedback)
        {
            this.Feedback = feedback;
            // GetProgress gives -1 before any feedback, so the value is clamped to 0. For example,
            // 35 of 70 MiB gives 0.5, which is reported as 50.
            Logic.Worker.ReportProgress((int)Math.Max(0f, this.GetProgress() * 100f));
        }

        public override float GetProgress()
        {
            if (this.Feedback == null)
            {
                return -1f;
            }
            if (this.Feedback.LastByte >= this.Feedback.ContentSize)
            {
                return 1f;
            }
            // Dividing in decimal keeps the fraction, so 36700160 / 73400320 gives 0.5.
            return (float)((decimal)this.Feedback.LastByte / this.Feedback.ContentSize);
        }

        public override bool IsFinished()
        {
            if (base.Done)
            {
                return true;
            }
            if (this.Feedback != null)
            {
                // This is true once all bytes are reported, even before Upload sets Done.
                return (this.Feedback.LastByte >= this.Feedback.ContentSize);
            }
            return false;
        }

        public YouTubeMetadata Meta
        {
            get => this.meta;
            // A null value throws here, because Title is read from it right away.
            set
            {
                this.meta = value;
                base.Title = this.meta.Title;
                base.Description = this.meta.Description;
            }
        }

        public void SetMetadata(string video_id)
        {
            try
            {
                Logic.yc.ApplyVideoMetadata(video_id, this.meta);
                Logic.SetStatus("Metadata assignment completed for " + base.Title);
            }
            catch (Exception exception)
            {
                Logic.SetStatus(string.Format("Error applying metadata for {0}: {1}", base.Title, exception.Message));
            }
        }
    }
}
