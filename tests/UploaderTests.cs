using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Base64Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PayloadUpload;
using SettingKeys;
using Xunit;

namespace talleza.Tests
{
    public class UploaderTests
    {
        class Callback : PayloadUploader.IUploadCallback
        {
            public string Call, Value;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            /// <summary>
            /// Fields are set before Done is signalled, so a test that sees Done can read both Call
            /// and Value.
            /// </summary>
            void Set(string call, string value) { Call = call; Value = value; Done.Set(); }
            /// <summary>
            /// A null result is reported as a null Value, which the "data":null case relies on.
            /// </summary>
            public void OnSuccess(JObject result) => Set("success", result?.ToString(Formatting.None));
            public void OnFailed(int error) => Set("failed", error.ToString());
            public void OnError(string result) => Set("error", result);
        }

        // Posts {"sn":"???>>>"} to 127.0.0.1; a listener answers with the url-safe Base64 of answer (null: refused; "": never answers).
        static (Callback cb, string body) Post(string answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            // With "" the probe keeps listening, so the connection is accepted but never answered
            // and the uploader times out. Otherwise the port is freed, either for the HttpListener
            // or so the connection is refused.
            if (answer != "")
                probe.Stop();
            string body = null;
            var server = new HttpListener();
            if (!string.IsNullOrEmpty(answer))
            {
                server.Prefixes.Add(url);
                server.Start();
                server.BeginGetContext(ar =>
                {
                    var ctx = server.EndGetContext(ar);
                    using (var reader = new StreamReader(ctx.Request.InputStream))
                        body = reader.ReadToEnd();
                    // The reply is encoded the same url-safe way as the request.
                    byte[] data = Encoding.UTF8.GetBytes(UrlBase64Codec.EncodeUrlBase64(answer));
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                }, null);
            }
            var cb = new Callback();
            try
            {
                new PayloadUploader(url + "card/register", new JObject { ["sn"] = "???>>>" }, cb).Post();
                // Callbacks come from another thread, so wait for Done before reading the result.
                Assert.True(Ui.Until(() => cb.Done.WaitOne(0), 10000));
            }
            finally
            {
                if (!string.IsNullOrEmpty(answer)) server.Close();
                // This also stops the probe left listening in the "" case.
                probe.Stop();
            }
            return (cb, body);
        }

        [Theory]
        [InlineData("{\"success\":true,\"data\":{\"day\":20240101}}", "success", "{\"day\":20240101}")]
        [InlineData("{\"success\":true,\"data\":null}", "success", null)]
        [InlineData("{\"success\":false,\"error\":338}", "failed", "338")]
        public void Post_SendsUrlSafeJsonAndReportsTheAnswer(string answer, string call, string value)
        {
            var (cb, body) = Post(answer);
            Assert.Equal((call, value), (cb.Call, cb.Value));
            Assert.Equal("eyJzbiI6Ij8_Pz4-PiJ9", body);  // Base64 of {"sn":"???>>>"} holds "/" and "+"
            Assert.Equal("{\"sn\":\"???>>>\"}", UrlBase64Codec.DecodeUrlBase64(body));
        }

        [Fact]
        public void Post_ReportsAnErrorWhenRefusedAndATimeoutWhenUnanswered()
        {
            var (cb, _) = Post(null);
            Assert.Equal(("error", KeyLookup.Get(576)), (cb.Call, cb.Value));
            (cb, _) = Post("");
            Assert.Equal(("error", "Timeout"), (cb.Call, cb.Value));
        }
    }
}
