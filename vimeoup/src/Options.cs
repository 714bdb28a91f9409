/*
 * Declares the command-line switches that Parse in Program fills through the CommandLine parser's
 * attribute mapping, and the help text shown on request. String switches default to empty and
 * booleans to false, so Program can treat a blank value as "not given" and keep the matching saved
 * setting. The resume-related switches let an interrupted transfer continue, while title,
 * description, tags, privacy and license become metadata applied after the upload.
 */
using System;
using System.Linq;

namespace vimeoup
{
    class Options
    {
        /// <summary>
        /// The empty defaults matter: Program copies a string switch into Settings only when it is
        /// not null or whitespace, so leaving it out keeps the value saved by an earlier run.
        /// </summary>
        [CommandLine.Option("apikey", DefaultValue = "", HelpText = "API Key (Client Identifier) of the registered application on Vimeo Developers portal.")]
        public String ApiKey { get; set; }

        [CommandLine.Option("apisecret", DefaultValue = "", HelpText = "API Secret (Client Secret)")]
        public String ApiSecret { get; set; }

        [CommandLine.Option("redirect", DefaultValue = "", HelpText = "Redirect/Callback URL")]
        public String RedirectUrl { get; set; }

        [CommandLine.Option("token", DefaultValue = "", HelpText = "Access Token")]
        public String Token { get; set; }

        [CommandLine.Option("login", DefaultValue = false, HelpText = "Use to perform the authorization process and get a token.")]
        public bool Login { get; set; }

        // NOT DOCUMENTED! Prevents app from opening iexplore.exe at login
        [CommandLine.Option("noie", DefaultValue = false, HelpText = "Use with --login to prevent opening Internet Explorer.")]
        public bool NoIe { get; set; }

        [CommandLine.Option("verbose", DefaultValue = false, HelpText = "Show requests")]
        public bool Verbose { get; set; }

        /// <summary>
        /// A non-blank --req makes Parse send one request built from --reqmethod, --reqjson and
        /// --reqparams, then return without uploading; it is refused while the stored API key is
        /// still the {0} marker.
        /// </summary>
        [CommandLine.Option("req", DefaultValue = "", HelpText = "Send a request")]
        public String Req { get; set; }

        [CommandLine.Option("reqmethod", DefaultValue = "GET", HelpText = "--req HTTP method")]
        public String Method { get; set; }

        /// <summary>
        /// Single quotes in this value are turned into double quotes before sending, so JSON can be
        /// typed as {'a':'b'}.
        /// </summary>
        [CommandLine.Option("reqparams", DefaultValue = "", HelpText = "--req URLEncoded parameters")]
        public String Params { get; set; }

        [CommandLine.Option("reqjson", DefaultValue = false, HelpText = "--req Json Parameters")]
        public bool Json { get; set; }

        [CommandLine.Option("file", DefaultValue = "", HelpText = "File to upload")]
        public String FilePath { get; set; }

        /// <summary>
        /// With --resume, Parse rebuilds the ticket from saved settings, replacing only the parts
        /// given through --uploadlink, --complete_uri and --ticket_id, and Upload starts from the
        /// saved last byte.
        /// </summary>
        [CommandLine.Option("resume", DefaultValue = false, HelpText = "Resume Upload")]
        public bool Resume { get; set; }

        [CommandLine.Option("uploadlink", DefaultValue = "", HelpText = "Upload Link")]
        public String UploadLink { get; set; }

        [CommandLine.Option("complete_uri", DefaultValue = "", HelpText = "Complete Uri")]
        public String CompleteUri { get; set; }

        [CommandLine.Option("ticket_id", DefaultValue = "", HelpText = "Ticket Id")]
        public String TicketId { get; set; }

        [CommandLine.Option("videoid", DefaultValue = "", HelpText = "Video ID of an existing video to replace or modify.")]
        public String VideoId { get; set; }

        /// <summary>
        /// The zero default is outside the range Parse accepts: any value under 262144 or at
        /// Int32.MaxValue becomes 1048576, so omitting the switch gives 1 MB chunks.
        /// </summary>
        [CommandLine.Option("chunksize", DefaultValue = 0, HelpText = "Chunk size in bytes. Default: 1MB INT32")]
        public int ChunkSize { get; set; }

        [CommandLine.Option("maxattempts", DefaultValue = 10, HelpText = "Maximum failed attempts for retry")]
        public int MaxAttempts { get; set; }

        [CommandLine.Option('t', "title", DefaultValue = "", HelpText = "Video title")]
        public string Title { get; set; }

        [CommandLine.Option('d', "description", DefaultValue = "", HelpText = "Video description")]
        public string Description { get; set; }

        [CommandLine.Option("tags", DefaultValue = "", HelpText = "Tags (comma separated)")]
        public string Tags { get; set; }

        [CommandLine.Option("privacy", DefaultValue = "", HelpText = "Privacy settings")]
        public string Privacy { get; set; }

        [CommandLine.Option("privacyembed", DefaultValue = "", HelpText = "Embed Privacy settings")]
        public string PrivacyEmbed { get; set; }

        [CommandLine.Option("license", DefaultValue = "", HelpText = "License")]
        public string License { get; set; }

        /// <summary>
        /// Parse restores defaults, saves and ends the run right after; values read from a --meta
        /// file earlier in the same run are lost to the reset.
        /// </summary>
        [CommandLine.Option("resetsettings", DefaultValue = false, HelpText = "Reset app settings")]
        public bool Reset { get; set; }

        [CommandLine.Option("nobar", DefaultValue = false, HelpText = "No Progress Bar")]
        public bool NoBar { get; set; }

        /// <summary>
        /// Path of a text file read by ReadMetaFile, where header lines such as [title] or [tags]
        /// start multi-line values.
        /// </summary>
        [CommandLine.Option("meta", DefaultValue = "", HelpText = "Metadata file")]
        public string Meta { get; set; }

        [CommandLine.Option("album", DefaultValue = "", HelpText = "Album to add the video to")]
        public String Album { get; set; }

        /// <summary>
        /// The parser calls this for help requests; each {0} in the template is filled with
        /// vimeoup, so every example line shows the executable name.
        /// </summary>
        [CommandLine.HelpOption()]
        public string GetUsage()
        {
            string usage = "\nRedCorners Vimeo Uploader [http://uploader.example]\n\n" +
                "The first step to use this application is to log into your account:\n" +
                "    {0} --login\n\n" +
                "Uploading a video:\n" +
                "    {0} --file \"D:\\MyFile.mp4\"\n" +
                "    {0} --file \"D:\\MyFile.mp4\" --title \"TITLE\" --description \"DESCRIPTION\" --tags \"TAG1,TAG2\" --privacy \"PRIVACY\" --privacyembed \"PRIVACYEMBED\" --license \"LICENSE\"\n\n" +
                "Resuming a broken upload:\n" +
                "    {0} --resume\n\n" +
                "Replacing a video:\n" +
                "    {0} --videoid VIDEOID --file \"D:\\MyFile.mp4\"\n\n" +
                "Advanced upload controls:\n" +
                "    {0} --chunksize BYTES\n" +
                "    Chunk size in bytes. Default is 1048576: ({0} --chunksize 1048576)\n\n" +
                "    {0} --maxattempts ATTEMPTS\n" +
                "    Maximum retries in case something goes wrong. Default is 10.\n\n";

            return String.Format(usage, "vimeoup");
        }
    }
}
