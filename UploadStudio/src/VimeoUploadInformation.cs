/*
 * Runs and tracks one Vimeo upload job. Upload fetches a ticket if none is stored and passes the
 * file to the shared client with the resume offset and chunk settings. It then applies metadata,
 * tags and album membership to the returned video URI. While uploading, the client calls
 * UploadCallback, which stores the latest feedback that GetProgress and IsFinished read. Errors
 * become status text rather than exceptions.
 */
using RedCorners;
using RedCorners.Vimeo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace UploadStudio
{
    [Serializable]
    public class VimeoUploadInformation : UploadInformation
    {
        public VerifyFeedback Feedback;
        public Ticket Ticket;
        public long LastByte;
        public string videoid;


        public override string GetServer()
        {
            return "Vimeo";
        }

        public override float GetProgress()
        {
            // -1 means no feedback has arrived yet; UploadCallback clamps it to 0 when reporting.
            if (Feedback == null)
                return -1;
            // Also covers a zero ContentSize, so the division below never divides by zero.
            if (Feedback.LastByte >= Feedback.ContentSize)
                return 1;
            // Decimal division keeps large byte counts exact: 5,242,880 of 10,485,760 gives 0.5.
            return (float)((decimal)Feedback.LastByte / Feedback.ContentSize);
        }

        public override bool IsFinished()
        {
            if (Done)
                return true;
            if (Feedback == null)
                return false;
            // A job counts as finished once every byte is confirmed, even before Done is set.
            return Feedback.LastByte >= Feedback.ContentSize;
        }

        public string Tags = "";
        public string License = "";
        public string PrivacyView = "";
        public string PrivacyEmbed = "";
        public string Password = "";
        public string ReviewLink = "false";

        /// <summary>
        /// 10 MiB, or 10,485,760 bytes per chunk.
        /// </summary>
        public int ChunkSize = 1024 * 1024 * 10;
        public int MaxAttempts = 10;
        public string Album = "";


        // Deserialize
        public VimeoUploadInformation() : base()
        {
        }

        public override void Upload()
        {
            try
            {
                bool ResumeUpload = true;

                // start upload
                Logic.SetStatus($"Uploading {Path}");
                FileInfo fileinfo = new FileInfo(Path);
                long FileSize = fileinfo.Length;
                // The callback is set on the shared client, so progress goes to whichever job
                // called Upload last.
                Logic.vc.UploadCallback = UploadCallback;
                if (Ticket == null)
                    Ticket = Logic.vc.GetTicket(videoid);
                string URI = Logic.vc.Upload(Path, Ticket, ChunkSize, MaxAttempts, LastByte, ResumeUpload);
                // An empty result is treated as a skip and null as an error; both leave Done
                // false.
                if (URI == "")
                {
                    // skip
                    return;
                }
                else if (URI == null)
                {
                    Logic.SetStatus($"Error in uploading {Path}");
                    return;
                }

                Logic.SetStatus($"Upload {Title} completed. URL: {URI}");


                SetMetadata(URI);


                // done

                Logic.SetStatus($"Task {Title} completed.");
                // Reached even when metadata fails, because SetMetadata catches its own errors.
                Done = true;

            }
            catch (Exception ex)
            {
                Logic.SetStatus($"Error in uploading {Title}: {ex.Message}");
            }
        }


        public void UploadCallback(VerifyFeedback feedback)
        {
            Feedback = feedback;
            Logic.Worker.ReportProgress((int)Math.Max(0, (GetProgress() * 100)));
        }
        
        public void SetMetadata(string videoUri)
        {
            try
            {
                // add metadata
                Logic.SetStatus("Applying Metadata for " + Title);
                var md = new Dictionary<string, string>();
                md.Add("name", Title);
                // Turns literal backslash-n sequences in the description into real newlines.
                md.Add("description", Description.Replace("\\n", "\n"));
                md.Add("privacy.view", PrivacyView);
                md.Add("privacy.embed", PrivacyEmbed);
                md.Add("review_link", ReviewLink);
                // A "-" license is sent as an empty value.
                if (License == "-")
                    License = "";
                md.Add("license", License.Trim());

                if (PrivacyView == "password")
                    md.Add("password", Password);

                Logic.vc.Request(videoUri, md, "PATCH", false);

                // tags and playlists requires full uri, not just /##########

                // tags
                // add tags
                Logic.SetStatus("Adding Tags for " + Title);
                // Each comma-separated tag is trimmed, URL-escaped and added with its own PUT;
                // blank entries are skipped, so "a, b,,c" sends three requests.
                foreach (var tag in Tags.Split(','))
                {
                    if (string.IsNullOrWhiteSpace(tag))
                        continue;
                    Logic.vc.Request($"{videoUri}/tags/{Uri.EscapeDataString(tag.Trim())}", "PUT", false);
                }

                // add to album
                if (!string.IsNullOrWhiteSpace(Album))
                {
                    Logic.SetStatus($"Adding video to album {Album}");
                    // A bare id such as "123" becomes "/videos/123", giving
                    // "/me/albums/{Album}/videos/123".
                    var fixedVideoUri = videoUri.Contains("/video") ? videoUri : "/videos/" + videoUri;

                    Logic.vc.Request($"/me/albums/{Album}{fixedVideoUri}", null, "PUT", true);
                }


                Logic.SetStatus($"Metadata assignment completed for {Title}");
            }
            catch (Exception ex)
            {
                Logic.SetStatus($"Error applying metadata for {Title}: {ex.Message}");
            }
        }
    }
}
