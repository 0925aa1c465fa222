// Stand-in for the museum's content API, image store and S3 bundle bucket: serves a data folder over HTTP.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ContentServer
{
    /// <summary>
    /// Routes by the first path segment: a folder of data/api is a language API (/ru/...), "content" is the image
    /// store, a folder of data/s3 is a bucket (path style /bucket/key).
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly ConcurrentDictionary<string, bool> tokens = new();
        /// <summary>Issued tokens outlive a restart, as the client keeps its token in PlayerPrefs.</summary>
        private static readonly string tokenFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.Create), "ContentServer", "tokens.txt");
        private HttpListener listener;
        private string data;

        /// <summary>stubs/ContentServer/data, found upwards from the program's folder.</summary>
        public static string DefaultDataFolder()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "ContentServer.csproj"))) return Path.Combine(dir.FullName, "data");
                var inRepo = Path.Combine(dir.FullName, "stubs", "ContentServer", "data");
                if (Directory.Exists(inRepo)) return inRepo;
            }
            return Path.Combine(AppContext.BaseDirectory, "data");
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one. Returns the port.</summary>
        public int Start(string dataFolder = null, int port = 5080)
        {
            data = Path.GetFullPath(dataFolder ?? DefaultDataFolder());
            Directory.CreateDirectory(Path.GetDirectoryName(tokenFile));
            if (File.Exists(tokenFile))
                foreach (var line in File.ReadAllLines(tokenFile)) tokens[line] = true;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(Loop);
            return port;
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        public void Dispose() => Stop();

        private async Task Loop()
        {
            var current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try { context = await current.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            int status;
            try { status = Route(request, context.Response, path); }
            catch (Exception e) { status = Send(context.Response, 500, "application/json", Json(new { error = e.Message })); }
            Console.WriteLine($"{request.HttpMethod} {path} -> {status}");
        }

        private int Route(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var parts = path.Trim('/').Split('/', 2);
            var first = parts[0];
            var rest = parts.Length > 1 ? parts[1] : "";
            if (first.Length > 0 && Directory.Exists(Path.Combine(data, "api", first)))
                return Api(request, response, Path.Combine(data, "api", first), rest);
            // Only GET reaches the image store and the buckets, so HEAD gets 405 here, whereas S3
            // answers HEAD on an object with its headers and no body.
            if (request.HttpMethod != "GET")
                return Send(response, 405, "text/plain", Encoding.UTF8.GetBytes("method not allowed"));
            if (first == "content")
                return ServeFile(response, Path.Combine(data, "content", rest), false);
            if (first.Length > 0 && Directory.Exists(Path.Combine(data, "s3", first)))
                return ServeFile(response, Path.Combine(data, "s3", first, rest), true);
            return Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        /// <summary>POST first_signin issues a token; any other request needs it and answers the JSON file at its path.</summary>
        private int Api(HttpListenerRequest request, HttpListenerResponse response, string folder, string rest)
        {
            if (request.HttpMethod == "POST" && rest == "first_signin")
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                string hash = null;
                try { hash = JsonDocument.Parse(reader.ReadToEnd()).RootElement.GetProperty("hash").GetString(); }
                catch (Exception) { }
                if (string.IsNullOrEmpty(hash))
                    return Send(response, 400, "application/json", Json(new { error = "hash is required" }));
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                tokens[token] = true;
                lock (tokens) File.AppendAllText(tokenFile, token + "\n");
                return Send(response, 200, "application/json", Json(new { token }));
            }

            var auth = request.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Bearer ") || !tokens.ContainsKey(auth.Substring(7).Trim()))
                return Send(response, 401, "application/json", Json(new { error = "unauthorized" }));
            if (request.HttpMethod != "GET")
                return Send(response, 405, "application/json", Json(new { error = "method not allowed" }));
            var file = Path.Combine(folder, rest + ".json");
            if (rest.Length == 0 || !File.Exists(file))
                return Send(response, 404, "application/json", Json(new { error = "not found" }));
            return Send(response, 200, "application/json", File.ReadAllBytes(file));
        }

        /// <summary>A bucket object also carries the headers S3 clients read (ETag as the MD5, Last-Modified).</summary>
        private static int ServeFile(HttpListenerResponse response, string file, bool bucket)
        {
            if (!File.Exists(file))
            {
                if (!bucket) return Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return Send(response, 404, "application/xml", Encoding.UTF8.GetBytes(
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>NoSuchKey</Code><Message>The specified key does not exist.</Message></Error>"));
            }
            var bytes = File.ReadAllBytes(file);
            if (bucket)
            {
                response.Headers["ETag"] = "\"" + Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() + "\"";
                response.Headers["Last-Modified"] = File.GetLastWriteTimeUtc(file).ToString("R");
                // Accept-Ranges is sent, but a Range header is never read: the whole object always
                // comes back with 200, unlike S3, which answers a range request with 206 and only
                // the bytes asked for.
                response.Headers["Accept-Ranges"] = "bytes";
            }
            return Send(response, 200, ContentType(file, bucket), bytes);
        }

        private static string ContentType(string file, bool bucket) => bucket ? "application/octet-stream" : Path.GetExtension(file).ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".json" => "application/json",
            ".html" => "text/html; charset=utf-8",
            ".zip" => "application/zip",
            _ => "application/octet-stream"
        };

        private static byte[] Json(object value) => JsonSerializer.SerializeToUtf8Bytes(value);

        private static int Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
            return status;
        }
    }
}
