using System;
using System.Collections.Generic;
using System.IO;

namespace RedCorners.Vimeo
{
    /// <summary>
    /// A client of the Vimeo API: OAuth sign-in, requests with the bearer token, and streaming
    /// uploads. When the environment variable VIMEO_API_ROOT is set, it replaces the API root
    /// that a caller passes.
    /// </summary>
    public class VimeoClient
    {
        public const string DefaultApiRoot = "https://api.vimeo.com";

        /// <summary>
        /// Receives every request and the text of its response.
        /// </summary>
        public static Action<string> VerboseCallback;

        public Action<VerifyFeedback> UploadCallback;
        public string AccessToken;
        public Dictionary<string, object> User;

        readonly string apiRoot;

        VimeoClient(string accessToken, string apiRoot)
        {
            AccessToken = accessToken;
            this.apiRoot = Environment.GetEnvironmentVariable("VIMEO_API_ROOT") ?? apiRoot;
        }

        public static string GetAuthURL(string clientId, string[] scopes, string redirect, string apiRoot = DefaultApiRoot)
        {
            return new VimeoClient(null, apiRoot).apiRoot + "/oauth/authorize?" + Web.Form(new Dictionary<string, string> {
                { "response_type", "code" },
                { "client_id", clientId },
                { "redirect_uri", redirect },
                { "state", Guid.NewGuid().ToString("N") },
                { "scope", string.Join(" ", scopes ?? new[] { "public", "private", "create", "edit", "delete", "interact", "upload" }) }
            });
        }

        /// <summary>
        /// Exchanges an authorization code for an access token and the user it belongs to.
        /// </summary>
        public static VimeoClient Authorize(string code, string clientId, string secret, string redirect, string apiRoot = DefaultApiRoot)
        {
            var client = new VimeoClient(null, apiRoot);
            string basic = Convert.ToBase64String(Web.Bytes(clientId + ":" + secret));

            var answer = Web.ReadJson(Web.Send("POST", client.apiRoot + "/oauth/access_token", null, Web.FormType,
                Web.Bytes(Web.Form(new Dictionary<string, string> { { "grant_type", "authorization_code" }, { "code", code }, { "redirect_uri", redirect } })),
                VerboseCallback, "Authorization", "basic " + basic), VerboseCallback);

            client.AccessToken = (string)answer["access_token"];
            client.User = (Dictionary<string, object>)answer["user"];

            return client;
        }

        /// <summary>
        /// Signs in with a saved token by loading /me; throws when the token is refused.
        /// </summary>
        public static VimeoClient ReAuthorize(string token, string clientId, string secret, string redirect, string apiRoot = DefaultApiRoot)
        {
            var client = new VimeoClient(token, apiRoot);
            client.User = Web.Json.Deserialize<Dictionary<string, object>>(client.Request("/me", "GET", false));

            return client;
        }

        /// <summary>
        /// Sends parameters as the body, URL-encoded or JSON, or for GET as the query. URLs that
        /// start with "/" go to the API root. Returns the response text.
        /// </summary>
        public string Request(string url, string method, bool json, string parameters = "")
        {
            url = Url(url);

            if (method == "GET" && !string.IsNullOrEmpty(parameters))
                url += (url.Contains("?") ? "&" : "?") + parameters;

            return Web.Read(Web.Send(method, url, AccessToken, json ? Web.JsonType : Web.FormType, Web.Bytes(parameters ?? ""), VerboseCallback), VerboseCallback);
        }

        /// <summary>
        /// URLs that start with "/" are relative to the API root.
        /// </summary>
        string Url(string url)
        {
            return url.StartsWith("/") ? apiRoot + url : url;
        }

        public string Request(string url, Dictionary<string, string> payload, string method, bool json)
        {
            return Request(url, method, json, payload == null ? "" : json ? Web.Json.Serialize(payload) : Web.Form(payload));
        }

        /// <summary>
        /// A streaming upload ticket for a new video, or for a new file of the video given.
        /// </summary>
        public Ticket GetTicket(string videoId)
        {
            string url = string.IsNullOrEmpty(videoId) ? "/me/videos" : (videoId.StartsWith("/") ? videoId : "/videos/" + videoId) + "/files";
            var answer = Web.Json.Deserialize<Dictionary<string, object>>(Request(url, "POST", false, "type=streaming"));

            return new Ticket {
                TicketId = (string)answer["ticket_id"],
                UploadLinkSecure = (string)answer["upload_link_secure"],
                CompleteUri = (string)answer["complete_uri"]
            };
        }

        /// <summary>
        /// Sends the file from lastByte on, verifying after each chunk, then completes the ticket.
        /// Returns the video URI, or null once maxAttempts requests have failed.
        /// </summary>
        public string Upload(string path, Ticket ticket, int chunkSize, int maxAttempts, long lastByte, bool resume = false)
        {
            long size = new FileInfo(path).Length;
            Func<long> verify = () => Web.HeldBytes(Web.Send("PUT", ticket.UploadLinkSecure, AccessToken, null, null, VerboseCallback, "Content-Range", "bytes */*"));

            bool uploaded = Web.Upload(path, size, chunkSize, maxAttempts, lastByte, resume, verify, (chunk, from) =>
            {
                Web.Read(Web.Send("PUT", ticket.UploadLinkSecure, AccessToken, "video/mp4", chunk, VerboseCallback,
                    "Content-Range", string.Format("bytes {0}-{1}/{2}", from, from + chunk.Length - 1, size)), VerboseCallback);

                return verify();
            }, UploadCallback);

            if (!uploaded)
                return null;

            using (var response = Web.Send("DELETE", Url(ticket.CompleteUri), AccessToken, null, null, VerboseCallback))
                return response.Headers["Location"];
        }
    }
}
