using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs stubs/api_stand_in.py on a free port for the whole test run, and talks to it directly.
    /// </summary>
    public class StandIn : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Url;
        readonly Process server;

        public StandIn()
        {
            // Port 0 asks the script for a free port; the next line takes the base URL as the last
            // space-separated word of its first output line.
            server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "api_stand_in.py") + "\" 0") {
                UseShellExecute = false, RedirectStandardOutput = true });
            Url = server.StandardOutput.ReadLine().Split(' ').Last();
            // Set in this process, so clients built here read them, and child processes started
            // through ProcessStartInfo inherit them.
            Environment.SetEnvironmentVariable("VIMEO_API_ROOT", Url);
            Environment.SetEnvironmentVariable("YOUTUBE_API_ROOT", Url);
        }

        public void Dispose()
        {
            server.Kill();
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the folder holding BackEnd.slnx; the tests must
            // run somewhere below such a folder, since past the root dir becomes null.
            while (!File.Exists(Path.Combine(dir.FullName, "BackEnd.slnx")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public string Code(string authorizePath = "/oauth/authorize")
        {
            // Each call fetches a new code; a code is accepted only once, as VimeoClientTests
            // checks.
            return new WebClient().DownloadString(Url + authorizePath);
        }

        public string VimeoToken()
        {
            var client = new WebClient();
            client.Headers["Content-Type"] = "application/x-www-form-urlencoded";
            string answer = client.UploadString(Url + "/oauth/access_token", "grant_type=authorization_code&code=" + Code());
            return (string)Json(answer)["access_token"];
        }

        public Dictionary<string, object> Get(string path, string token)
        {
            var client = new WebClient();
            client.Headers["Authorization"] = "Bearer " + token;
            return Json(client.DownloadString(Url + path));
        }

        public void Put(string link, byte[] data, long from, long total)
        {
            var client = new WebClient();
            // For 300000 bytes from 0 of 800000 this gives bytes 0-299999/800000.
            client.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", from, from + data.Length - 1, total);
            try
            {
                client.UploadData(link, "PUT", data);
            }
            catch (WebException ex) when (ex.Message.Contains("308"))
            {
                // A YouTube session answers a part with 308, which WebClient takes for a failure.
            }
        }

        public static Dictionary<string, object> Json(string text)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(text);
        }

        public static string NewFile(int size)
        {
            string path = Path.GetTempFileName();
            var data = new byte[size];
            // Seeding with the size gives files of one size the same bytes; each still gets its
            // own temp path.
            new Random(size).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        public static string Md5(byte[] data)
        {
            // Lowercase hex, the form compared with the server's md5 fields.
            return string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(data).Select(b => b.ToString("x2")));
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
