// Stand-in for the configuration host (the CDN serving the game's configuration): plain HTTP on
// 127.0.0.1 serving the files of one folder, e.g. latest.txt, ServerDownInfo.json,
// <version>/config.zip and the asset bundles, gfx-1/<manifest>/<manifest> and gfx-1/<manifest>/<bundle>
// (content/ holds blank placeholders in the engine stand-in's text bundle format). A requested .zip
// that is not a file but names a folder (<version>/config/) is served as that folder zipped.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;

namespace ConfigHost
{
    /// <summary>
    /// Serves one request at a time on a background thread, which loops on GetContext until Dispose
    /// stops or closes the listener. Each request path is unescaped and resolved under the root
    /// folder. It gets a 404 when it falls outside that folder or nothing is found there. Otherwise
    /// the whole body is read into memory and sent with a content type taken from the extension,
    /// anything but .json, .xml or .zip going out as text/plain. Main cancels Ctrl+C so that its
    /// using block still disposes the server.
    /// </summary>
    public class ConfigHostServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private Thread thread;

        public ConfigHostServer(string folder, int port)
        {
            root = Path.GetFullPath(folder);
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "ConfigHost" };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("ConfigHost: " + e.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(root, relative));
            HttpListenerResponse response = context.Response;
            byte[] content = path.StartsWith(root, StringComparison.Ordinal) ? ReadContent(path) : null;
            if (content == null)
            {
                response.StatusCode = 404;
                Console.WriteLine("ConfigHost: 404 /" + relative);
                response.Close();
                return;
            }
            response.StatusCode = 200;
            response.ContentType = ContentType(path);
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
            Console.WriteLine("ConfigHost: 200 /" + relative);
        }

        private static byte[] ReadContent(string path)
        {
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
            string folder = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
            if (Path.GetExtension(path).ToLowerInvariant() != ".zip" || !Directory.Exists(folder))
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        string entryName = file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                        ZipArchiveEntry entry = archive.CreateEntry(entryName);
                        using (Stream entryStream = entry.Open())
                        {
                            byte[] bytes = File.ReadAllBytes(file);
                            entryStream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        private static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".xml": return "application/xml";
                case ".zip": return "application/zip";
                default: return "text/plain";
            }
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// ConfigHost FOLDER [PORT]: serves FOLDER on http://127.0.0.1:PORT/ (8090 by default)
        /// until stopped (Ctrl+C or the process is ended).
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: ConfigHost FOLDER [PORT]");
                return 1;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8090;
            using (ConfigHostServer server = new ConfigHostServer(args[0], port))
            {
                server.Start();
                Console.WriteLine("ConfigHost serving " + Path.GetFullPath(args[0]) + " on " + server.Url);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
