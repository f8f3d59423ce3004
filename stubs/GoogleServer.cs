// Stand-in for Google's Calendar server, which can't be reached here: an HttpMessageHandler that
// answers what the Calendar client sends (calendar list, events import and insert, and the batch
// call that carries several of them). The account lives in ApplicationData/GoogleStandIn/<user>/:
// a calendar is a folder under calendars/ named by its id, an event a JSON file named by its new
// id. The primary calendar is the one named as the user, made when missing.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoogleStandIn
{
    public class GoogleServer : HttpClientFactory
    {
        private readonly string _user;

        public GoogleServer(string user)
        {
            _user = user;
        }

        public static string AccountFolder(string user)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GoogleStandIn", user);
        }

        protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args)
        {
            // The real HttpClientFactory makes a handler that sends requests over the network;
            // this one answers each request from the account folder and takes no notice of
            // credentials.
            return new Handler(_user);
        }

        private class Handler : HttpMessageHandler
        {
            private const string Boundary = "batch_standin";
            private readonly string _user;
            private readonly string _calendars;

            public Handler(string user)
            {
                _user = user;
                _calendars = Path.Combine(AccountFolder(user), "calendars");
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                string body = null;
                if (request.Content != null)
                {
                    var stream = await request.Content.ReadAsStreamAsync();
                    if (request.Content.Headers.ContentEncoding.Contains("gzip"))
                        stream = new GZipStream(stream, CompressionMode.Decompress);
                    body = new StreamReader(stream).ReadToEnd();
                }

                if (request.RequestUri.AbsolutePath.StartsWith("/batch/"))
                {
                    var content = new StringContent(Batch(body, request.Content.Headers.ContentType.Parameters.First(p => p.Name == "boundary").Value.Trim('"')));
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/mixed; boundary=" + Boundary);
                    return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
                }

                var answer = Answer(request.Method.Method, request.RequestUri.AbsolutePath, body, out var status);
                return new HttpResponseMessage(status) { Content = new StringContent(answer, Encoding.UTF8, "application/json") };
            }

            /// <summary>
            /// Each part of a batch is an application/http request; the answers come back in the
            /// same order, each as an application/http response.
            /// </summary>
            private string Batch(string body, string boundary)
            {
                var answers = new StringBuilder();
                foreach (var part in body.Replace("\r\n", "\n").Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1))
                {
                    var start = part.IndexOf("\n\n", StringComparison.Ordinal);
                    if (start < 0)
                        continue;
                    var inner = part.Substring(start + 2);
                    var requestLine = inner.Substring(0, inner.IndexOf('\n')).Split(' ');
                    var innerBody = inner.Substring(inner.IndexOf("\n\n", StringComparison.Ordinal) + 2);
                    var path = new Uri(new Uri("https://www.googleapis.com"), requestLine[1]).AbsolutePath;
                    var answer = Answer(requestLine[0], path, innerBody, out var status);
                    // These answer parts carry no Content-ID header, unlike Google's batch
                    // responses, so they match their requests only by order.
                    answers.Append("--" + Boundary + "\r\nContent-Type: application/http\r\n\r\n")
                        .Append("HTTP/1.1 " + (int)status + " " + status + "\r\nContent-Type: application/json; charset=UTF-8\r\n\r\n")
                        .Append(answer + "\r\n");
                }
                return answers.Append("--" + Boundary + "--\r\n").ToString();
            }

            private string Answer(string method, string path, string body, out HttpStatusCode status)
            {
                status = HttpStatusCode.OK;
                var route = path.Substring(path.IndexOf("/calendar/v3/", StringComparison.Ordinal) + "/calendar/v3/".Length).Split('/');
                if (method == "GET" && string.Join("/", route) == "users/me/calendarList")
                {
                    Directory.CreateDirectory(Path.Combine(_calendars, _user));
                    var items = Directory.GetDirectories(_calendars).Select(Path.GetFileName)
                        .Select(id => new JObject { ["id"] = id, ["summary"] = id, ["primary"] = id == _user });
                    return new JObject { ["items"] = new JArray(items) }.ToString();
                }

                // calendars/{calendarId}/events and calendars/{calendarId}/events/import
                var calendar = route.Length >= 3 && route[0] == "calendars" && route[2] == "events" ? Path.Combine(_calendars, Uri.UnescapeDataString(route[1])) : null;
                if (method != "POST" || calendar == null || !Directory.Exists(calendar))
                {
                    status = HttpStatusCode.NotFound;
                    return new JObject { ["error"] = new JObject { ["code"] = 404, ["message"] = "Not Found" } }.ToString();
                }
                var evt = JObject.Load(new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None });
                // Every posted event, import included, gets a fresh random id and is stored as
                // sent, without the created, updated and etag fields that Google's server adds.
                evt["id"] = Guid.NewGuid().ToString("N");
                File.WriteAllText(Path.Combine(calendar, evt["id"] + ".json"), evt.ToString(Formatting.Indented));
                return evt.ToString();
            }
        }
    }
}
