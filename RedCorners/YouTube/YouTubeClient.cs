using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace RedCorners.YouTube
{
    /// <summary>
    /// A client of the YouTube Data API: OAuth 2.0 sign-in, categories, resumable uploads and
    /// video metadata. When the environment variable YOUTUBE_API_ROOT is set, both the sign-in
    /// and the API requests go there instead of Google's hosts.
    /// </summary>
    public class YouTubeClient
    {
        static string AuthRoot => Environment.GetEnvironmentVariable("YOUTUBE_API_ROOT") ?? "https://accounts.google.com";
        static string ApiRoot => Environment.GetEnvironmentVariable("YOUTUBE_API_ROOT") ?? "https://www.googleapis.com";

        /// <summary>
        /// Receives every request and the text of its response.
        /// </summary>
        public static Action<string> VerboseCallback;

        public Action<VerifyFeedback> UploadCallback;
        public string AccessToken;
        public string RefreshToken;
        public string DisplayName;

        /// <summary>
        /// The assignable video categories that FillCategories found: id, then title.
        /// </summary>
        public Dictionary<string, string> Categories = new Dictionary<string, string>();

        public static string GetAuthURL(string clientId, string redirectUri)
        {
            return AuthRoot + "/o/oauth2/auth?" + Web.Form(new Dictionary<string, string> {
                { "client_id", clientId },
                { "redirect_uri", redirectUri },
                { "response_type", "code" },
                { "scope", "https://www.googleapis.com/auth/youtube" },
                { "access_type", "offline" }
            });
        }

        public static YouTubeClient Authorize(string code, string clientId, string secret, string redirectUri)
        {
            return SignIn(new Dictionary<string, string> { { "grant_type", "authorization_code" }, { "code", code },
                { "client_id", clientId }, { "client_secret", secret }, { "redirect_uri", redirectUri } });
        }

        /// <summary>
        /// A new access token from the refresh token; throws when that is refused.
        /// </summary>
        public static YouTubeClient ReAuthorize(string refreshToken, string clientId, string secret, string redirectUri)
        {
            return SignIn(new Dictionary<string, string> { { "grant_type", "refresh_token" }, { "refresh_token", refreshToken },
                { "client_id", clientId }, { "client_secret", secret } });
        }

        static YouTubeClient SignIn(Dictionary<string, string> form)
        {
            var answer = Web.ReadJson(Web.Send("POST", AuthRoot + "/o/oauth2/token", null, Web.FormType, Web.Bytes(Web.Form(form)), VerboseCallback), VerboseCallback);
            var client = new YouTubeClient {
                AccessToken = (string)answer["access_token"],
                RefreshToken = answer.ContainsKey("refresh_token") ? (string)answer["refresh_token"] : form["refresh_token"]
            };

            var channel = Web.Items(client.Get("/youtube/v3/channels?part=snippet&mine=true"), "items").First();
            client.DisplayName = (string)((Dictionary<string, object>)channel["snippet"])["title"];

            return client;
        }

        Dictionary<string, object> Get(string path)
        {
            return Web.ReadJson(Web.Send("GET", ApiRoot + path, AccessToken, null, null, VerboseCallback), VerboseCallback);
        }

        public void FillCategories(string regionCode)
        {
            Categories.Clear();

            foreach (var category in Web.Items(Get("/youtube/v3/videoCategories?part=snippet&regionCode=" + Uri.EscapeDataString(regionCode)), "items"))
            {
                var snippet = (Dictionary<string, object>)category["snippet"];

                if ((bool)snippet["assignable"])
                    Categories[(string)category["id"]] = (string)snippet["title"];
            }
        }

        /// <summary>
        /// Starts a resumable upload of the file and returns the session URL that takes its bytes.
        /// </summary>
        public string GetUploadSessionUrl(FileInfo file)
        {
            string body = Web.Json.Serialize(new Dictionary<string, object> { { "snippet", new Dictionary<string, string> { { "title", file.Name } } } });

            using (var response = Web.Send("POST", ApiRoot + "/upload/youtube/v3/videos?uploadType=resumable&part=snippet", AccessToken, Web.JsonType,
                Web.Bytes(body), VerboseCallback, "X-Upload-Content-Length", file.Length.ToString(), "X-Upload-Content-Type", "video/*"))
                return response.Headers["Location"];
        }

        /// <summary>
        /// Sends the file from lastByte on to the session. Returns the video id, or null once
        /// maxAttempts requests have failed.
        /// </summary>
        public string Upload(string path, string sessionUrl, int chunkSize, int maxAttempts, long lastByte, bool resume)
        {
            long size = new FileInfo(path).Length;
            string videoId = null;

            // A 308 tells how much the session holds; the final answer is the video resource.
            Func<HttpWebResponse, long> held = response =>
            {
                if ((int)response.StatusCode == 308)
                    return Web.HeldBytes(response);

                videoId = (string)Web.ReadJson(response, VerboseCallback)["id"];
                return size;
            };

            bool uploaded = Web.Upload(path, size, chunkSize, maxAttempts, lastByte, resume,
                () => held(Web.Send("PUT", sessionUrl, AccessToken, null, null, VerboseCallback, "Content-Range", "bytes */" + size)),
                (chunk, from) => held(Web.Send("PUT", sessionUrl, AccessToken, "video/*", chunk, VerboseCallback,
                    "Content-Range", string.Format("bytes {0}-{1}/{2}", from, from + chunk.Length - 1, size))),
                UploadCallback);

            return uploaded ? videoId : null;
        }

        public void ApplyVideoMetadata(string videoId, YouTubeMetadata metadata)
        {
            string body = Web.Json.Serialize(new Dictionary<string, object> {
                { "id", videoId },
                { "snippet", new Dictionary<string, object> {
                    { "title", metadata.Title },
                    { "description", metadata.Description },
                    { "tags", metadata.Tags.Split(',').Select(t => t.Trim()).Where(t => t != "").ToArray() },
                    { "categoryId", metadata.CategoryId } } },
                { "status", new Dictionary<string, object> { { "privacyStatus", metadata.PrivacyStatus } } }
            });

            Web.Read(Web.Send("PUT", ApiRoot + "/youtube/v3/videos?part=snippet,status", AccessToken, Web.JsonType, Web.Bytes(body), VerboseCallback), VerboseCallback);
        }
    }
}
