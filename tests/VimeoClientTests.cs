/*
 * Checks VimeoClient directly against the local API server: a resumed ticket continues from the
 * bytes the server holds, an upload gives up after its attempt limit, and a reused code or unknown
 * token is refused. Each test signs in again through ReAuthorize with a new access token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using RedCorners;
using RedCorners.Vimeo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of VimeoClient that the upload jobs rest on.
    /// </summary>
    [Collection("stand-in")]
    public class VimeoClientTests
    {
        readonly StandIn standIn;

        public VimeoClientTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        VimeoClient SignIn()
        {
            return VimeoClient.ReAuthorize(standIn.VimeoToken(), "key", "secret", "http://localhost/");
        }

        [Fact]
        public void ResumeStartsFromWhatTheServerHolds()
        {
            var client = SignIn();
            string file = StandIn.NewFile(800000);
            var ticket = client.GetTicket(null);
            standIn.Put(ticket.UploadLinkSecure, File.ReadAllBytes(file).Take(300000).ToArray(), 0, 800000);
            var held = new List<long>();
            // Records the LastByte of each progress callback.
            client.UploadCallback = feedback => held.Add(feedback.LastByte);

            string uri = client.Upload(file, ticket, 262144, 3, 0, true);

            // From 300000 one 262144 chunk reaches 562144, and the remaining 237856 bytes end at
            // 800000; starting from zero would report 262144 first.
            Assert.Equal(new long[] { 562144, 800000 }, held);
            Assert.Equal(StandIn.Md5(File.ReadAllBytes(file)), standIn.Get(uri, client.AccessToken)["md5"]);
        }

        [Fact]
        public void UploadGivesUpAfterMaxAttempts()
        {
            var client = SignIn();
            // No request to this link is expected to succeed, so each PUT fails.
            var ticket = new Ticket { UploadLinkSecure = "http://127.0.0.1:9/upload", CompleteUri = "/users/1/uploads/none" };
            var requests = new List<string>();
            // VerboseCallback is static, so it is cleared in finally to keep other tests from
            // adding to this list.
            VimeoClient.VerboseCallback = requests.Add;

            try
            {
                Assert.Null(client.Upload(StandIn.NewFile(1000), ticket, 262144, 3, 0));
            }
            finally
            {
                VimeoClient.VerboseCallback = null;
            }

            // Exactly 3 PUTs, matching the attempt limit of 3 passed to Upload, which then
            // returned null.
            Assert.Equal(3, requests.Count(r => r.StartsWith("PUT ")));
        }

        [Fact]
        public void RefusedCodesAndTokensThrow()
        {
            string code = standIn.Code();
            Assert.Equal("Stand-in User", VimeoClient.Authorize(code, "key", "secret", "http://localhost/").User["name"]);

            // The same code a second time must be refused, so a code works only once.
            Assert.Throws<WebException>(() => VimeoClient.Authorize(code, "key", "secret", "http://localhost/"));
            Assert.Throws<WebException>(() => VimeoClient.ReAuthorize("unknown", "key", "secret", "http://localhost/"));
        }
    }
}
