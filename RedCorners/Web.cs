using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace RedCorners
{
    /// <summary>
    /// The HTTP work that the Vimeo and YouTube clients share.
    /// </summary>
    internal static class Web
    {
        internal const string FormType = "application/x-www-form-urlencoded";
        internal const string JsonType = "application/json";
        internal static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        /// <summary>
        /// Sends a request with the bearer token, if any, and the headers given as name, value
        /// pairs. A 308 comes back like a success; other answers of 400 and over throw.
        /// </summary>
        internal static HttpWebResponse Send(string method, string url, string token, string contentType, byte[] body, Action<string> verbose, params string[] headers)
        {
            verbose?.Invoke(method + " " + url);

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.AllowAutoRedirect = false;

            if (token != null)
                request.Headers["Authorization"] = "Bearer " + token;

            for (int i = 0; i < headers.Length; i += 2)
                request.Headers[headers[i]] = headers[i + 1];

            if (method != "GET")
            {
                body = body ?? new byte[0];
                request.ContentType = contentType;
                request.ContentLength = body.Length;

                using (var stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }

            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when ((int?)(ex.Response as HttpWebResponse)?.StatusCode == 308)
            {
                return (HttpWebResponse)ex.Response;
            }
        }

        internal static string Read(HttpWebResponse response, Action<string> verbose)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string text = reader.ReadToEnd();
                verbose?.Invoke(text);
                return text;
            }
        }

        internal static Dictionary<string, object> ReadJson(HttpWebResponse response, Action<string> verbose)
        {
            return Json.Deserialize<Dictionary<string, object>>(Read(response, verbose));
        }

        internal static IEnumerable<Dictionary<string, object>> Items(Dictionary<string, object> json, string key)
        {
            return ((IEnumerable)json[key]).Cast<Dictionary<string, object>>();
        }

        /// <summary>
        /// The count of bytes that a "Range: bytes=0-N" answer says the server holds: N + 1, or 0
        /// without the header.
        /// </summary>
        internal static long HeldBytes(HttpWebResponse response)
        {
            using (response)
            {
                string range = response.Headers["Range"];
                return string.IsNullOrEmpty(range) ? 0 : long.Parse(range.Substring(range.IndexOf('-') + 1)) + 1;
            }
        }

        internal static string Form(IDictionary<string, string> values)
        {
            return string.Join("&", values.Select(v => HttpUtility.UrlEncode(v.Key) + "=" + HttpUtility.UrlEncode(v.Value)));
        }

        internal static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Sends the file from lastByte on in chunks through put, which returns the count of bytes
        /// the server then holds. With resume, or after a failed chunk, ask tells that count
        /// first. Returns false once maxAttempts requests have failed.
        /// </summary>
        internal static bool Upload(string path, long size, int chunkSize, int maxAttempts, long lastByte, bool resume,
            Func<long> ask, Func<byte[], long, long> put, Action<VerifyFeedback> callback)
        {
            int failures = 0;

            using (var file = File.OpenRead(path))
            {
                while (true)
                {
                    try
                    {
                        if (resume)
                            lastByte = ask();

                        resume = false;

                        if (lastByte >= size)
                            return true;

                        var chunk = new byte[Math.Min(chunkSize, size - lastByte)];
                        file.Position = lastByte;
                        file.Read(chunk, 0, chunk.Length);

                        lastByte = put(chunk, lastByte);
                        callback?.Invoke(new VerifyFeedback { LastByte = lastByte, ContentSize = size });
                    }
                    catch (WebException)
                    {
                        if (++failures >= maxAttempts)
                            return false;

                        resume = true;
                    }
                }
            }
        }
    }
}
