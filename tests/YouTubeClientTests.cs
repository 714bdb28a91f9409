using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using RedCorners.YouTube;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of YouTubeClient that the upload job rests on.
    /// </summary>
    [Collection("stand-in")]
    public class YouTubeClientTests
    {
        readonly StandIn standIn;

        public YouTubeClientTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        YouTubeClient SignIn()
        {
            return YouTubeClient.Authorize(standIn.Code("/o/oauth2/auth"), "id", "secret", "urn:ietf:wg:oauth:2.0:oob");
        }

        Dictionary<string, object> Video(YouTubeClient client, string id)
        {
            return (Dictionary<string, object>)((System.Collections.IList)standIn.Get("/youtube/v3/videos?part=snippet,status&id=" + id, client.AccessToken)["items"])[0];
        }

        [Fact]
        public void SignInWithACodeAndAgainWithTheRefreshToken()
        {
            var client = SignIn();
            Assert.Equal("Stand-in User", client.DisplayName);

            // Refreshing keeps the same refresh token but must yield a different access token.
            var again = YouTubeClient.ReAuthorize(client.RefreshToken, "id", "secret", "urn:ietf:wg:oauth:2.0:oob");
            Assert.Equal(client.RefreshToken, again.RefreshToken);
            Assert.NotEqual(client.AccessToken, again.AccessToken);

            // A bad code or refresh token must surface as a WebException, not as a client with
            // empty fields.
            Assert.Throws<WebException>(() => YouTubeClient.Authorize("wrong", "id", "secret", "urn:ietf:wg:oauth:2.0:oob"));
            Assert.Throws<WebException>(() => YouTubeClient.ReAuthorize("wrong", "id", "secret", "urn:ietf:wg:oauth:2.0:oob"));
        }

        [Fact]
        public void UploadSendsEveryChunkThenTheMetadata()
        {
            var client = SignIn();
            client.FillCategories("us");
            string file = StandIn.NewFile(600000);
            var held = new List<long>();
            client.UploadCallback = feedback => held.Add(feedback.LastByte);

            // At 262144 bytes per chunk, the 600000-byte file goes as 262144, 262144 and 75856
            // bytes, so the callback sees 262144, 524288 and 600000.
            string id = client.Upload(file, client.GetUploadSessionUrl(new FileInfo(file)), 262144, 3, 0, false);
            client.ApplyVideoMetadata(id, new YouTubeMetadata { Title = "Clip", Tags = "a, b", CategoryId = client.Categories.Keys.First() });

            Assert.Equal(new long[] { 262144, 524288, 600000 }, held);
            var video = Video(client, id);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(file)), video["md5"]);
            var snippet = (Dictionary<string, object>)video["snippet"];
            Assert.Equal("Clip", snippet["title"]);
            // The comma-separated tag string must arrive as two separate tags.
            Assert.Equal(new object[] { "a", "b" }, ((System.Collections.IEnumerable)snippet["tags"]).Cast<object>());
            Assert.Equal(client.Categories.Keys.First(), snippet["categoryId"]);
            // The metadata sets no privacy, yet the stored video must be private.
            Assert.Equal("private", ((Dictionary<string, object>)video["status"])["privacyStatus"]);
        }

        [Fact]
        public void ResumeStartsFromWhatTheSessionHolds()
        {
            var client = SignIn();
            string file = StandIn.NewFile(600000);
            string session = client.GetUploadSessionUrl(new FileInfo(file));
            // The first 400000 of 600000 bytes go straight into the session, so a resumed upload
            // must begin there. The remaining 200000 bytes fit in one chunk, giving a single
            // callback.
            standIn.Put(session, File.ReadAllBytes(file).Take(400000).ToArray(), 0, 600000);
            var held = new List<long>();
            client.UploadCallback = feedback => held.Add(feedback.LastByte);

            string id = client.Upload(file, session, 262144, 3, 0, true);

            Assert.Equal(new long[] { 600000 }, held);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(file)), Video(client, id)["md5"]);
        }

        [Fact]
        public void UploadGivesUpAfterMaxAttempts()
        {
            var client = SignIn();
            var requests = new List<string>();
            // VerboseCallback is static, so the finally block resets it to keep this logging out
            // of other tests.
            YouTubeClient.VerboseCallback = requests.Add;

            try
            {
                Assert.Null(client.Upload(StandIn.NewFile(1000), "http://127.0.0.1:9/session", 262144, 4, 0, true));
            }
            finally
            {
                YouTubeClient.VerboseCallback = null;
            }

            // With 4 attempts allowed, exactly 4 PUT requests must be logged before Upload returns
            // null.
            Assert.Equal(4, requests.Count(r => r.StartsWith("PUT ")));
        }
    }
}
