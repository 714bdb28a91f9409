/*
 * Runs a console uploader: Main gathers arguments, from the command line or one comma-separated
 * console line, and Parse merges them with saved user settings, authorizes against Vimeo, then
 * either sends one custom API request or uploads a file and applies metadata, tags and album
 * membership. Settings.Default is the state shared across runs: each switch overrides a saved
 * value only when given, and ticket, last byte and file path are saved during the upload so a
 * later --resume can continue. Upload hands the file to the client while UploadCallback records
 * progress; console colors go through a push/pop stack so nested highlights restore the previous
 * color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RedCorners;
using RedCorners.Vimeo;
using System.IO;
using CommandLine;
using CommandLine.Text;

namespace vimeoup
{
    class Program
    {
        /// <summary>
        /// Cleared by --nobar or when DrawProgressBar fails; UploadCallback then prints byte counts
        /// instead.
        /// </summary>
        static bool UseProgressBar = true;
        /// <summary>
        /// File length set by Upload and read by UploadCallback, which receives only the feedback
        /// object.
        /// </summary>
        static long ContentSize = 0;

        // ConsoleColor
        static Stack<ConsoleColor> Colors = new Stack<ConsoleColor>();
        /// <summary>
        /// Once DrawProgressBar hits a console error this stays true, so later calls return at once
        /// instead of failing again.
        /// </summary>
        static bool causedError = false;

        static void Main(string[] args)
        {
            // Pushing White saves the caller's color; the last PopColor in Main restores it.
            PushColor(ConsoleColor.White);

            if (args.Length == 0)
            {
                Console.WriteLine("No arguments specified. Entering interactive mode. Enter -h for help.");
                PushColor(ConsoleColor.Green);
                Console.Write("> ");
                string cmd = Console.ReadLine() ?? "";
                PopColor();

                // Arguments are split on commas, not spaces, e.g. --file,D:\a.mp4,--title,Test.
                // Empty input yields one empty argument, so Parse still runs.
                args = cmd.Split(',');
            }

            if (args.Length > 0)
            {
                try
                {
                    // The return value is ignored; any exception from parsing, authorization or
                    // upload is reported below together with the arguments and the inner
                    // exception.
                    Parse(args);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("");
                    PushColor(ConsoleColor.Red);
                    Console.WriteLine("Error! {0}", ex.Message);
                    Console.WriteLine(string.Join(" ", args));
                    Console.Write(ex.InnerException);
                    PopColor();
                }
            }

            PopColor();
        }

        private static void ResponseLog(string l)
        {
            PushColor(ConsoleColor.Green);
            Console.WriteLine(l);
            PopColor();
        }

        /// <summary>
        /// Order matters: the meta file is read before the switches are applied, so a given switch
        /// wins over a meta value, and settings are saved before authorization so they persist even
        /// if login fails. Returns false when parsing fails, --req is refused, no token exists or
        /// the file is missing.
        /// </summary>
        private static bool Parse(string[] args)
        {
            Options options = new Options();

            // On invalid arguments or a help request the parser prints its own output and Parse
            // returns false.
            if (!Parser.Default.ParseArguments(args, options)) 
                return false;

            if (options.Verbose)
                VimeoClient.VerboseCallback = ResponseLog;

            Console.WriteLine("----------------------------------");
            Console.Write("Red");
            PushColor(ConsoleColor.Red);
            Console.Write("Corners ");
            PopColor();
            Console.WriteLine("Command Line Uploader");
            Console.WriteLine("----------------------------------");

            if (!string.IsNullOrWhiteSpace(options.Meta))
                ReadMetaFile(options.Meta);

            // An empty stored key means first run; it and --resetsettings both restore defaults
            // and store the literal {0} as key and secret, a marker that later code swaps for
            // display or request text wherever the key is used.
            if (string.IsNullOrWhiteSpace(Settings.Default.ApiKey) || options.Reset)
            {
                Settings.Default.Reset();

                Settings.Default.ApiKey = "{0}";
                Settings.Default.ApiSecret = "{0}";
                Settings.Default.RedirectUrl = "http://callback.example/";
                Settings.Default.Save();

                if (options.Reset)
                {
                    Console.WriteLine("Default settings were restored.");

                    return true;
                }
            }

            UseProgressBar = !options.NoBar;

            // Custom requests are refused while the key is still the marker.
            if (Settings.Default.ApiKey == "{0}" && !string.IsNullOrWhiteSpace(options.Req))
            {
                Console.WriteLine("Error: You cannot send custom requests using the RedCorners API keys.");
                Console.WriteLine("Please get your API keys from Vimeo Developers page and use them with");
                Console.WriteLine("--apikey, --apisecret and --redirect parameters.");

                return false;
            }

            // Parse arguments.
            if (!string.IsNullOrWhiteSpace(options.ApiKey))
            {
                Settings.Default.ApiKey = options.ApiKey;
                Console.WriteLine("API Key Changed to {0}.", Settings.Default.ApiKey);
            }

            if (!string.IsNullOrWhiteSpace(options.ApiSecret))
            {
                Settings.Default.ApiSecret = options.ApiSecret;
                Console.WriteLine("API Secret Changed.");
            }

            if (!string.IsNullOrWhiteSpace(options.RedirectUrl))
            {
                Settings.Default.RedirectUrl = options.RedirectUrl;
                Console.WriteLine("Redirect URL Changed to {0}.", Settings.Default.RedirectUrl);
            }

            if (!string.IsNullOrWhiteSpace(options.Token))
                Settings.Default.Token = options.Token;

            if (!string.IsNullOrWhiteSpace(options.FilePath))
            {
                Settings.Default.FilePath = options.FilePath;
            }

            // Chunk sizes below 262144 bytes or at Int32.MaxValue fall back to 1048576: the
            // default 0 gives 1048576, while --chunksize 500000 is kept.
            if (options.ChunkSize > Int32.MaxValue - 1 || options.ChunkSize < (1024 * 256))
            {
                Settings.Default.ChunkSize = 1048576;
            }
            else
            {
                Settings.Default.ChunkSize = options.ChunkSize;
            }

            if (!string.IsNullOrWhiteSpace(options.Title))
                Settings.Default.Name = options.Title;

            if (!string.IsNullOrWhiteSpace(options.Description))   
                Settings.Default.Description = options.Description;

            if (!string.IsNullOrWhiteSpace(options.Tags))
                Settings.Default.Tags = options.Tags;

            if (!string.IsNullOrWhiteSpace(options.Privacy))
                Settings.Default.PrivacyView = options.Privacy;

            if (!string.IsNullOrWhiteSpace(options.PrivacyEmbed))
                Settings.Default.PrivacyEmbed = options.PrivacyEmbed;

            if (!string.IsNullOrWhiteSpace(options.License))
                Settings.Default.License = options.License;

            // Save arguments.
            Settings.Default.Save();

            // Upload state is touched only when a file path is known, from this run or saved
            // earlier.
            if (!string.IsNullOrWhiteSpace(Settings.Default.FilePath))
            {
                // Resuming keeps the saved upload link, complete URI and ticket id unless replaced
                // here; LastByte stays as saved so Upload continues from it.
                if (options.Resume)
                {
                    if (!string.IsNullOrWhiteSpace(options.UploadLink))
                        Settings.Default.UploadLink = options.UploadLink;

                    if (!string.IsNullOrWhiteSpace(options.CompleteUri))
                        Settings.Default.CompleteUri = options.CompleteUri;

                    if (!string.IsNullOrWhiteSpace(options.TicketId))
                        Settings.Default.TicketId = options.TicketId;
                }
                else
                {
                    // no resume. Clear connexion settings
                    Settings.Default.UploadLink = "";
                    Settings.Default.CompleteUri = "";
                    Settings.Default.TicketId = "";

                    // A blank --videoid clears any saved id, so a new upload does not replace a
                    // video chosen in an earlier run.
                    if (!string.IsNullOrWhiteSpace(options.VideoId))
                    {
                        Settings.Default.VideoId = options.VideoId;
                    }
                    else
                    {
                        Settings.Default.VideoId = "";
                    }
                }
            }

            Settings.Default.Save();

            // The marker key is shown as [DEFAULT] instead of being printed literally.
            Console.WriteLine("Using API Key {0}", Settings.Default.ApiKey.Replace("{0}", "[DEFAULT]"));

            // AUTH: Log in or re-authorize
            VimeoClient vc;

            if (options.Login)
            {
                Console.WriteLine("Generating login URL...");

                // The client receives YOUR_API_KEY in place of the marker.
                string authUrl = VimeoClient.GetAuthURL(Settings.Default.ApiKey.Replace("{0}", "YOUR_API_KEY"), null,
                    Settings.Default.RedirectUrl);

                Console.Write("Open this URL and follow the instructions:");

                // write auth url
                PushColor(ConsoleColor.Yellow);
                Console.WriteLine(authUrl);
                PopColor();

                // Without --noie a process is started with the auth URL as its argument; if it
                // cannot start, the exception ends the run through Main's handler.
                if (!options.NoIe)
                {
                    // try to open URL automatically
                    System.Diagnostics.ProcessStartInfo i = new System.Diagnostics.ProcessStartInfo("iexplore.exe");
                    i.Arguments = authUrl;
                    System.Diagnostics.Process.Start(i);
                }

                Console.Write("Enter authCode> ");

                PushColor(ConsoleColor.Green);
                string authCode = Console.ReadLine();
                PopColor();

                // The typed code is exchanged for a client whose access token is saved; that
                // client is then replaced by the reauthorization below, which uses the saved
                // token.
                vc = VimeoClient.Authorize(authCode,
                    Settings.Default.ApiKey.Replace("{0}", "YOUR_API_KEY"), Settings.Default.ApiSecret.Replace("{0}", "YOUR_API_SECRET"), Settings.Default.RedirectUrl);

                // save credentials
                Settings.Default.Token = vc.AccessToken;
                Settings.Default.Save();
            }

            // use credentials
            if (string.IsNullOrWhiteSpace(Settings.Default.Token))
            {
                PushColor(ConsoleColor.Red);
                Console.WriteLine("Token not found.");
                PopColor();

                return false;
            }

            // Every path reaching here, with or without --login, builds the working client from
            // the stored token.
            vc = VimeoClient.ReAuthorize(Settings.Default.Token,
                    Settings.Default.ApiKey.Replace("{0}", "YOUR_API_KEY"), Settings.Default.ApiSecret.Replace("{0}", "YOUR_API_SECRET"), Settings.Default.RedirectUrl);

            // The user object is assumed to have a "name" entry. Otherwise the lookup throws, and
            // Main reports the error.
            string currentUser = vc.User["name"].ToString();

            Console.WriteLine("Logged in as {0}!", currentUser);

            // In custom request mode single quotes in the params become double quotes, so
            // {'name':'x'} is sent as {"name":"x"}, and Parse returns right after the request
            // without any upload or metadata step.
            if (!string.IsNullOrWhiteSpace(options.Req))
            {
                // make request
                options.Params = options.Params.Replace("'", "\"");

                Console.WriteLine("{1}: {0} ({2})", options.Req, options.Method, options.Params);

                vc.Request(options.Req, options.Method, options.Json, options.Params);

                return true;
            }

            // True only when --file was given on this run; a file path merely saved from before,
            // without --resume, gets no new ticket.
            bool IsUploading = !string.IsNullOrWhiteSpace(options.FilePath) || (options.Resume &&
                !string.IsNullOrWhiteSpace(options.FilePath));

            // The saved path is what gets checked, so a resumed upload stops here if the file has
            // moved.
            if (!string.IsNullOrWhiteSpace(Settings.Default.FilePath))
            {
                // start or resume file upload
                if (!File.Exists(Settings.Default.FilePath))
                {
                    PushColor(ConsoleColor.Red);
                    Console.WriteLine("File {0} not found. Aborting upload.", Settings.Default.FilePath);
                    PopColor();

                    return false;
                }

                // first get upload ticket
                Ticket ticket = null;

                if (options.Resume)
                {
                    // The ticket is rebuilt from settings, not requested anew, so the transfer
                    // continues against the same upload link.
                    ticket = new Ticket {
                        CompleteUri = Settings.Default.CompleteUri,
                        TicketId = Settings.Default.TicketId,
                        UploadLinkSecure = Settings.Default.UploadLink
                    };
                }
                else if(IsUploading)
                {
                    string video_id = null;

                    if (!string.IsNullOrWhiteSpace(options.VideoId))
                    {
                        video_id = options.VideoId;
                        Console.WriteLine("Replacing video {0}", video_id);
                    }

                    // A null id asks for a ticket for a new video, a given id for one replacing
                    // that video; the ticket fields are then saved before any bytes go out, so an
                    // interrupted transfer can be resumed.
                    ticket = vc.GetTicket(video_id);

                    // save ticket
                    Settings.Default.CompleteUri = ticket.CompleteUri;
                    Settings.Default.TicketId = ticket.TicketId;
                    Settings.Default.UploadLink = ticket.UploadLinkSecure;
                    Settings.Default.Save();
                }

                // start or resume upload
                string video_resource = null;

                if (ticket != null)
                {
                    Console.Write("Using Ticket ");
                    PushColor(ConsoleColor.Gray);
                    Console.WriteLine(ticket.TicketId);
                    PopColor();

                    if (options.Verbose)
                    {
                        Console.Write("Upload Link: ");
                        PushColor(ConsoleColor.Gray);
                        Console.WriteLine(ticket.UploadLinkSecure);
                        PopColor();

                        Console.Write("Complete Uri: ");
                        PushColor(ConsoleColor.Gray);
                        Console.WriteLine(ticket.CompleteUri);
                        PopColor();
                    }

                    Console.WriteLine("");
                    Console.WriteLine("Uploading:");
                    video_resource = Upload(options, vc, ticket);
                }
                else if(!string.IsNullOrWhiteSpace(options.VideoId))
                {
                    // With no ticket but a --videoid, the existing video gets metadata, tags and
                    // album without any upload.
                    video_resource = options.VideoId;
                }

                // apply metadata
                if (video_resource != null)
                {
                    // Reached only with a resource; a failed upload skips this block, leaves the
                    // saved state for a retry, and Parse still returns true. A literal \n typed in
                    // the description is sent as a newline.
                    Console.WriteLine("Applying Metadata...");

                    vc.Request(video_resource, new Dictionary<string, string>() {
                    { "name", Settings.Default.Name },
                    { "description", Settings.Default.Description.Replace("\\n", "\n") },
                    { "license", Settings.Default.License },
                    { "privacy.view", Settings.Default.PrivacyView },
                    { "privacy.embed", Settings.Default.PrivacyEmbed },
                    { "review_link", "false" }
                    }, "PATCH", false);

                    Console.WriteLine("Applying Tags...");

                    // Each comma-separated tag is trimmed, escaped and sent as its own PUT; blank
                    // entries are skipped, so "a, b c," yields /tags/a and /tags/b%20c.
                    foreach (string tag in Settings.Default.Tags.Split(','))
                    {
                        if (string.IsNullOrWhiteSpace(tag))
                            continue;

                        vc.Request(string.Format("{0}/tags/{1}", video_resource, Uri.EscapeDataString(tag.Trim())), "PUT", false, "");
                    }

                    if (!string.IsNullOrWhiteSpace(options.Album))
                    {
                        Console.WriteLine(string.Format("Adding to album {0}...", options.Album));

                        // might be a video link or just the id
                        string video_id = (video_resource.Contains("/video") ? video_resource : "/videos/" + video_resource);

                        // A bare id such as 123 becomes /videos/123, giving
                        // /me/albums/ALBUM/videos/123, while a resource already containing /video
                        // is used as returned.
                        vc.Request(string.Format("/me/albums/{0}{1}", options.Album, video_id), null, "PUT", true); 
                    }

                    // After success the per-upload state is cleared so the next run starts fresh;
                    // license, privacy, chunk size and credentials are kept.
                    PushColor(ConsoleColor.Cyan);
                    Console.WriteLine("All Done.");

                    // reset settings
                    Settings.Default.Name = "UntitledUpload";
                    Settings.Default.Description = "";
                    Settings.Default.Tags = "";
                    Settings.Default.LastByte = 0;
                    Settings.Default.VideoId = "";
                    Settings.Default.TicketId = "";
                    Settings.Default.CompleteUri = "";
                    Settings.Default.UploadLink = "";
                    Settings.Default.FilePath = "";
                    Settings.Default.Save();
                    PopColor();

                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the video resource reported by the client, or null after an upload error; the
        /// start offset is the saved LastByte only with --resume, otherwise 0.
        /// </summary>
        static string Upload(Options options, VimeoClient vc, Ticket ticket)
        {
            // resume last byte
            long lastByte = 0;

            if (options.Resume)
            {
                lastByte = Settings.Default.LastByte;
            }

            // ContentSize is set before the callback is registered, since UploadCallback draws and
            // prints progress against it.
            ContentSize = new FileInfo(Settings.Default.FilePath).Length;

            if (UseProgressBar)
            {
                // The bar takes 60% of the console buffer width, e.g. 72 columns on a 120-column
                // buffer.
                DrawProgressBar(0, ContentSize, (int)(Console.BufferWidth * 0.6), '♦');
            }

            // Registered before vc.Upload so each progress report from the client reaches
            // UploadCallback.
            vc.UploadCallback = UploadCallback;

            string resource = vc.Upload(Settings.Default.FilePath, ticket, 
                Settings.Default.ChunkSize, options.MaxAttempts, lastByte);

            Console.WriteLine("");

            if (resource == null)
            {
                PushColor(ConsoleColor.Red);
                Console.WriteLine("Error in upload.");
                PopColor();

                return null;
            }

            Console.Write("Upload Completed. Video URL: ");
            PushColor(ConsoleColor.Green);
            Console.WriteLine(resource);
            PopColor();

            return resource;
        }

        static void UploadCallback(VerifyFeedback feedback)
        {
            // LastByte is saved on every report, so a run that stops mid-transfer still leaves the
            // offset that --resume continues from.
            Settings.Default.LastByte = feedback.LastByte;

            if (UseProgressBar)
            {
                DrawProgressBar(Settings.Default.LastByte, ContentSize, (int)(Console.BufferWidth * 0.6), '♦');
            }
            else
            {
                Console.WriteLine("{0}/{1} bytes uploaded.", feedback.LastByte, ContentSize);
            }

            Settings.Default.Save();
        }

        static void PopColor()
        {
            // Popping an empty stack falls back to White instead of throwing, so an unmatched
            // PopColor does not end the run.
            if (Colors.Count == 0)
            {
                Console.ForegroundColor = ConsoleColor.White;
                return;
            }

            Console.ForegroundColor = Colors.Pop();
        }

        static void PushColor(ConsoleColor color)
        {
            Colors.Push(Console.ForegroundColor);
            Console.ForegroundColor = color;
        }

        /// <summary>
        /// Draws the bar in place: the cursor column is saved and restored, so each call overwrites
        /// the previous bar on the same line.
        /// </summary>
        static void DrawProgressBar(long complete, long maxVal, int barSize, char progressCharacter)
        {
            if (causedError)
            {
                return;
            }

            try
            {
                Console.CursorVisible = false;

                int left = Console.CursorLeft;

                // A zero maxVal (an empty file) makes this decimal division throw; the catch below
                // then turns the bar off for the rest of the run.
                decimal percentComplete = (decimal)complete / maxVal;

                // Blocks = floor(fraction × barSize): 250 of 1000 bytes with barSize 60 gives
                // floor(0.25 × 60) = 15 filled blocks and 45 track blocks.
                int progressBlockCount = (int)Math.Floor(percentComplete / ((decimal)1 / barSize));

                string prg = string.Empty;
                string trk = string.Empty;

                for (int i = 0; i < progressBlockCount; i++)
                {
                    prg += progressCharacter;
                }

                for (int i = 0; i < barSize - progressBlockCount; i++)
                {
                    trk += progressCharacter;
                }

                Console.ForegroundColor = ConsoleColor.White;
                // Both parts use the same character; only color, white for done and dark red for
                // remaining, tells them apart.
                Console.Write(prg);
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.Write(trk);
                Console.ResetColor();
                Console.Write(" {0}%", (percentComplete * 100).ToString("N2"));

                Console.CursorLeft = left;
            }
            catch
            {
                // Any console error turns the bar off for good and switches UploadCallback to text
                // progress.
                causedError = true;
                Console.WriteLine("Cannot draw a progressbar. Will not draw a progressbar.");
                UseProgressBar = false;
            }
        }

        /// <summary>
        /// Reads header lines, matched after trimming and lowercasing, and assigns the text up to
        /// the next header to the matching setting; errors are printed, not thrown.
        /// </summary>
        public static void ReadMetaFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    Console.WriteLine("Meta file {0} does not exist.", path);

                    return;
                }

                var lines = File.ReadAllLines(path);

                // read
                string key = "";
                string val = "";

                // The loop runs one step past the last line; that extra step counts as a header,
                // which stores the final section.
                for (int i = 0; i <= lines.Length; i++)
                {
                    string line = i < lines.Length ? lines[i] : "";

                    // Only these ten headers start a section; any other line, including an unknown
                    // bracketed one, is added to the current value.
                    bool isKey = i == lines.Length || (new string[10] {
                    "[apikey]", "[apisecret]", "[redirecturl]", "[token]", "[title]", "[description]", "[license]",
                    "[privacyview]", "[privacyembed]", "[tags]" }).Contains(line.Trim().ToLower());

                    if (!isKey)
                    {
                        // continue working on val
                        val += line + "\n";
                    }
                    else
                    {
                        // save key=val
                        val = val.Trim();
                        
                        // Trim drops the newline added after the last line. Trace: lines [title],
                        // My video, [tags], a,b store Name = My video at the [tags] line and Tags
                        // = a,b at the extra final step; a repeated header overwrites the earlier
                        // value.
                        if (key == "[apikey]")
                            Settings.Default.ApiKey = val;
                        else if (key == "[apisecret]")
                            Settings.Default.ApiSecret = val;
                        else if (key == "[redirecturl]")
                            Settings.Default.RedirectUrl = val;
                        else if (key == "[token]")
                            Settings.Default.Token = val;
                        else if (key == "[title]")
                            Settings.Default.Name = val;
                        else if (key == "[description]")
                            Settings.Default.Description = val;
                        else if (key == "[license]")
                            Settings.Default.License = val;
                        else if (key == "[privacyview]")
                            Settings.Default.PrivacyView = val;
                        else if (key == "[privacyembed]")
                            Settings.Default.PrivacyEmbed = val;
                        else if (key == "[tags]")
                            Settings.Default.Tags = val;

                        // The key starts empty, so any text before the first header matches no
                        // branch and is dropped.
                        key = line.Trim().ToLower();
                        val = "";
                    }
                }

                // save
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading meta file {0}: {1}", path, ex.Message);
            }
        }
    }
}
