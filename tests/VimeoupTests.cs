/*
 * Runs vimeoup.exe under mono as separate processes against the local API server and checks both
 * the printed output and the videos the server ends up with. Each test instance makes a HOME
 * folder of its own, so settings and tokens saved by one run carry over only to later runs in the
 * same test. Run feeds standard input, closes it and returns standard output followed by standard
 * error; Start alone is used where a run must be killed midway. The API roots come from the
 * variables the StandIn fixture set in this process, which the child processes inherit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs vimeoup.exe as a user does, with a HOME of its own, against the stand-in.
    /// </summary>
    [Collection("stand-in")]
    public class VimeoupTests
    {
        readonly StandIn standIn;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public VimeoupTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        Process Start(params string[] args)
        {
            // Each argument is wrapped in double quotes with any inner quotes escaped, so values
            // with spaces or commas stay one argument.
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vimeoup.exe") }
                .Concat(args).Select(a => "\"" + a.Replace("\"", "\\\"") + "\""))) {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["HOME"] = home;
            // Removed so that an inherited value cannot send per-user data anywhere other than the
            // new HOME.
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            return Process.Start(info);
        }

        string Run(string input, params string[] args)
        {
            var process = Start(args);
            process.StandardInput.Write(input ?? "");
            // Closing standard input gives any prompt end of input instead of leaving it waiting.
            process.StandardInput.Close();
            // Standard error is read in the background while standard output is read to its end,
            // so neither pipe fills up and blocks the child.
            var errors = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd() + errors.Result;
            process.WaitForExit();
            return output;
        }

        void LogIn()
        {
            Assert.Contains("Logged in as Stand-in User!", Run(null, "--token", standIn.VimeoToken()));
        }

        Dictionary<string, object> Video(string output)
        {
            // Takes the first Video URL in the output; with none the URI is empty.
            string uri = Regex.Match(output, @"Video URL: (\S+)").Groups[1].Value;
            return standIn.Get(uri, standIn.VimeoToken());
        }

        static string[] Names(object list)
        {
            // Tags and albums may come as objects with a name or as plain strings; both are turned
            // into their names.
            return ((IEnumerable)list).Cast<object>().Select(o => o is Dictionary<string, object> d ? (string)d["name"] : (string)o).ToArray();
        }

        [Fact]
        public void HelpAndMistakenOptionsPrintUsage()
        {
            Assert.Contains("vimeoup --videoid VIDEOID --file", Run(null, "-h"));

            // An unknown option, a non-number for a number option and an option missing its value
            // each print the usage without the normal start banner.
            foreach (var args in new[] { new[] { "--bogus" }, new[] { "--chunksize", "many" }, new[] { "--title" } })
            {
                string output = Run(null, args);
                Assert.Contains("Uploading a video:", output);
                Assert.DoesNotContain("Command Line Uploader", output);
            }
        }

        [Fact]
        public void InteractiveModeSplitsOneLineAtCommas()
        {
            // With no arguments the program reads one line and splits it at commas, giving the
            // arguments --apikey, own key and --nobar.
            string output = Run("--apikey,own key,--nobar\n");
            Assert.Contains("API Key Changed to own key.", output);
        }

        [Fact]
        public void OwnKeysAreKeptUntilSettingsAreReset()
        {
            // This run only saves the keys; the next run must still report them.
            Run(null, "--apikey", "own-key", "--apisecret", "own-secret", "--redirect", "http://localhost/back");
            Assert.Contains("Using API Key own-key", Run(null, "--nobar"));

            Assert.Contains("Default settings were restored.", Run(null, "--resetsettings"));
            Assert.Contains("Using API Key [DEFAULT]", Run(null, "--nobar"));
        }

        [Fact]
        public void LoginSavesTheTokenForLaterRuns()
        {
            // A bad code saves no token, so the next run finds none.
            Assert.Contains("Error!", Run("not-a-code\n", "--login", "--noie"));
            Assert.Contains("Token not found.", Run(null, "--nobar"));

            // With --noie the authorize URL is printed and the code is read from the input line.
            Assert.Contains(standIn.Url + "/oauth/authorize?", Run(standIn.Code() + "\n", "--login", "--noie"));
            Assert.Contains("Logged in as Stand-in User!", Run(null, "--nobar"));
        }

        [Fact]
        public void UploadSendsTheFileInChunksWithItsMetadata()
        {
            LogIn();
            string file = StandIn.NewFile(700000);

            // The verbatim string passes a backslash and n, which must come back as a real line
            // break; a,,b holds an empty tag that must be dropped.
            string output = Run(null, "--file", file, "-t", "Clip", "-d", @"One\nTwo", "--tags", "a,,b", "--privacy", "nobody",
                "--privacyembed", "public", "--license", "by", "--album", "7", "--chunksize", "262144", "--maxattempts", "3", "--nobar");

            // 700000 bytes at 262144 per chunk take three parts, the first reported at 262144.
            Assert.Contains("262144/700000 bytes uploaded.", output);
            var video = Video(output);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(file)), video["md5"]);
            Assert.Equal("Clip", video["name"]);
            Assert.Equal("One\nTwo", video["description"]);
            Assert.Equal("by", video["license"]);
            Assert.Equal(new Dictionary<string, object> { { "view", "nobody" }, { "embed", "public" } }, video["privacy"]);
            Assert.Equal(new[] { "a", "b" }, Names(video["tags"]));
            Assert.Equal(new[] { "7" }, Names(video["albums"]));
        }

        [Fact]
        public void MetaFileGivesWhatTheOptionsLeaveOut()
        {
            LogIn();
            string meta = Path.Combine(home, "meta.txt");
            // The file gives title, tags, view privacy and license, while the -d option overrides
            // its description.
            File.WriteAllText(meta, "[title]\nFrom file\n[description]\nOld\n[tags]\nx,y\n[privacyview]\nunlisted\n[license]\nby-sa\n");

            var video = Video(Run(null, "--meta", meta, "--file", StandIn.NewFile(1000), "-d", "From options"));

            Assert.Equal("From file", video["name"]);
            Assert.Equal("From options", video["description"]);
            Assert.Equal("unlisted", ((Dictionary<string, object>)video["privacy"])["view"]);
            Assert.Equal(new[] { "x", "y" }, Names(video["tags"]));
            Assert.Equal("by-sa", video["license"]);
        }

        [Fact]
        public void ResumeContinuesFromTheSavedOrGivenTicket()
        {
            LogIn();
            // 8 << 20 is 8388608 bytes, many chunks long, so the kill lands well before the end.
            string file = StandIn.NewFile(8 << 20);
            string md5 = StandIn.Md5(File.ReadAllBytes(file));

            var interrupted = Start("--file", file, "--chunksize", "262144", "--nobar", "--verbose");
            // The request after the second progress line comes once that LastByte was saved, so
            // the kill does not cut the settings file short.
            while (!interrupted.StandardOutput.ReadLine().StartsWith("524288/")) { }
            while (!interrupted.StandardOutput.ReadLine().StartsWith("PUT ")) { }
            interrupted.Kill();
            interrupted.WaitForExit();

            // With --resume and no file, the run continues from the ticket saved under HOME.
            string output = Run(null, "--resume", "--nobar");
            long first = long.Parse(Regex.Match(output, @"(\d+)/\d+ bytes uploaded").Groups[1].Value);
            // The first count reported must be at least 262144 + 1048576 = 1310720 bytes.
            Assert.True(first >= 262144 + 1048576, output);
            Assert.Equal(md5, Video(output)["md5"]);

            // Makes a new streaming ticket straight on the server, so its link, complete URI and
            // id can be passed as options.
            var ticket = StandIn.Json(new System.Net.WebClient { Headers = { ["Authorization"] = "Bearer " + standIn.VimeoToken(),
                ["Content-Type"] = "application/x-www-form-urlencoded" } }.UploadString(standIn.Url + "/me/videos", "type=streaming"));
            output = Run(null, "--file", file, "--resume", "--uploadlink", (string)ticket["upload_link_secure"],
                "--complete_uri", (string)ticket["complete_uri"], "--ticket_id", (string)ticket["ticket_id"], "--nobar");
            Assert.Contains("Using Ticket " + ticket["ticket_id"], output);
            Assert.Equal(md5, Video(output)["md5"]);
        }

        [Fact]
        public void VideoIdReplacesThatVideosFile()
        {
            LogIn();
            string uri = (string)Video(Run(null, "--file", StandIn.NewFile(1000)))["uri"];
            string file = StandIn.NewFile(2000);

            // Replacing by id keeps the video's URI and changes only its content.
            string output = Run(null, "--videoid", uri.Split('/').Last(), "--file", file, "-t", "Second");

            Assert.Contains("Video URL: " + uri, output);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(file)), Video(output)["md5"]);
        }

        [Fact]
        public void RequestsNeedOwnKeysAndSendTheParameters()
        {
            LogIn();
            string uri = (string)Video(Run(null, "--file", StandIn.NewFile(1000)))["uri"];
            // Sends PATCH to the video with JSON built from the single-quoted parameters.
            string[] request = { "--req", uri, "--reqmethod", "PATCH", "--reqparams", "{'name':'Renamed'}", "--reqjson" };

            // With the default keys a custom request is refused; once own keys are saved, the same
            // request renames the video.
            Assert.Contains("You cannot send custom requests", Run(null, request));
            Run(null, "--apikey", "own-key", "--apisecret", "own-secret");
            Run(null, request);

            Assert.Equal("Renamed", standIn.Get(uri, standIn.VimeoToken())["name"]);
        }

        [Fact]
        public void VerboseShowsEachRequestAndItsAnswer()
        {
            LogIn();
            string output = Run(null, "--verbose");
            Assert.Contains("GET " + standIn.Url + "/me", output);
            Assert.Contains("\"name\": \"Stand-in User\"", output);
        }

        [Fact]
        public void MissingTokenOrFileStopsTheUpload()
        {
            Assert.Contains("Token not found.", Run(null, "--file", StandIn.NewFile(1000)));
            LogIn();
            // A missing file stops the run before any upload, even when signed in.
            Assert.Contains("File /nonexistent.mp4 not found. Aborting upload.", Run(null, "--file", "/nonexistent.mp4"));
        }
    }
}
