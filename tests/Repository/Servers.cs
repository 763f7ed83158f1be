/*
 * Runs three copies of the repository web app as separate processes on fixed loopback ports, plus
 * an SMTP sink for the mail they send, and tears them all down afterwards. The constructor opens
 * the Mailbox first and then walks up from the test binaries to find the app's source folder. It
 * builds each app folder with App, which copies the files and rewrites the appSettings in
 * Web.config. It then launches each folder with Serve and returns only after WaitFor has seen
 * every server answer. Request is the HTTP helper the tests share: it never follows redirects and
 * turns error statuses into ordinary Response values. Dispose stops the processes, deletes the app
 * folders and then stops the mailbox.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Refix.Tests.Core;

namespace Refix.Tests.Repository
{
    /// <summary>
    /// Three copies of the repository web app, each served by Refix.Repository/serve on this
    /// machine: Main (Direct uploads, the sample repository, Upstream as its own remote: the one the
    /// tests' refix talks to), Upstream (moderated uploads, an empty repository, mail to uploaders
    /// sent to Mails) and Denying.
    /// </summary>
    public class Servers : IDisposable
    {
        /// <summary>
        /// Serve passes only the text after the last ':' to the serve script, so Main listens on
        /// 18431.
        /// </summary>
        public const string Main = "http://127.0.0.1:18431";
        public const string Upstream = "http://127.0.0.1:18432";
        public const string Denying = "http://127.0.0.1:18433";

        /// <summary>
        /// Index 0 is Main, 1 Upstream and 2 Denying in both arrays; Dispose works through them in
        /// that order.
        /// </summary>
        private readonly Process[] _servers;
        private readonly string[] _apps;

        public Servers()
        {
            // The mailbox listens on 18434, the port App writes into every Web.config, before any
            // app starts.
            Mails = new Mailbox(18434);
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent folders until one holds Refix.Repository/serve; trimming the trailing
            // '/' makes GetDirectoryName drop a whole folder each time instead of just the
            // separator.
            while (!File.Exists(Path.Combine(root, "Refix.Repository", "serve")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            var source = Path.Combine(root, "Refix.Repository");

            // Only Main receives a copy of the sample repository, Upstream as its remote and an
            // upload email; the other two start with no repository folder.
            MainApp = App(source, Path.Combine(root, "samples", "repository"), "Direct", Upstream, "me@example.com");
            UpstreamApp = App(source, null, "Moderated", "", "");
            _apps = new[] { MainApp, UpstreamApp, App(source, null, "Deny", "", "") };
            _servers = new[] { Serve(source, MainApp, Main), Serve(source, UpstreamApp, Upstream), Serve(source, _apps[2], Denying) };
            foreach (var server in new[] { Main, Upstream, Denying })
                WaitFor(server);
        }

        public string MainApp { get; private set; }

        public string UpstreamApp { get; private set; }

        public Mailbox Mails { get; private set; }

        public static Response Request(string method, string url, byte[] body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // Redirects are returned as 302 responses so tests can read their status and Location.
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            if (body != null)
            {
                // POST bodies go as form data for the LogOn form; other bodies, such as zip
                // uploads, go as raw bytes.
                request.ContentType = method == "POST" ? "application/x-www-form-urlencoded" : "application/octet-stream";
                using (var stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // WebException carries the response for 4xx and 5xx statuses, which become normal
                // results; it is rethrown only when there is no response at all, as while a server
                // is still starting.
                if (ex.Response == null) throw;
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                // The body is read fully into memory so that Text and Entries can use it after the
                // response is closed.
                return new Response { Status = (int)response.StatusCode, ContentType = response.ContentType, Location = response.Headers["Location"], Body = memory.ToArray() };
            }
        }

        public void Dispose()
        {
            foreach (var server in _servers)
            {
                // Sends SIGTERM through the kill command, then waits up to 10 seconds for the
                // server to exit.
                Process.Start("kill", "-TERM " + server.Id).WaitForExit();
                server.WaitForExit(10000);
            }
            foreach (var app in _apps)
                Directory.Delete(app, true);
            Mails.Dispose();
        }

        private static string App(string source, string repository, string mode, string remote, string email)
        {
            // Each app gets its own temporary folder under a fresh GUID, deleted again in Dispose.
            var app = Path.Combine(Path.GetTempPath(), "refix-app-" + Guid.NewGuid().ToString("N"));
            foreach (var folder in new[] { "bin", "Views" })
                Sample.Copy(Path.Combine(source, folder), Path.Combine(app, folder));
            foreach (var file in new[] { "Global.asax", "Default.aspx", "Web.config" })
                File.Copy(Path.Combine(source, file), Path.Combine(app, file));
            if (repository != null)
                Sample.Copy(repository, Path.Combine(app, "App_Data", "Repository"));

            var config = XDocument.Load(Path.Combine(app, "Web.config"));
            // Only settings already present in appSettings are rewritten; a key missing from
            // Web.config is not added.
            foreach (var setting in config.Root.Element("appSettings").Elements("add"))
            {
                var key = (string)setting.Attribute("key");
                if (key == "Refix.Upload.Mode") setting.SetAttributeValue("value", mode);
                if (key == "Refix.Repository.Remote") setting.SetAttributeValue("value", remote);
                if (key == "Refix.Upload.Email") setting.SetAttributeValue("value", email);
                // Mail is turned on only in Moderated mode; for example App(source, null, "Deny",
                // "", "") gives mode Deny, an empty remote and email, and mail off.
                if (key == "Refix.Email.Enabled") setting.SetAttributeValue("value", mode == "Moderated");
                if (key == "Refix.Email.Host") setting.SetAttributeValue("value", "127.0.0.1");
                if (key == "Refix.Email.Port") setting.SetAttributeValue("value", 18434);
            }
            config.Save(Path.Combine(app, "Web.config"));
            return app;
        }

        private static Process Serve(string source, string app, string url)
        {
            // Runs bash with the serve script, the port and the app folder, e.g. port 18431 for
            // Main.
            var info = new ProcessStartInfo("bash", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(source, "serve"), url.Split(':').Last(), app))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            return Process.Start(info);
        }

        private static void WaitFor(string server)
        {
            // Tries up to 240 times, 500 ms apart, so each server gets about two minutes to come
            // up.
            for (var attempt = 0; attempt < 240; attempt++)
            {
                try
                {
                    // A refused connection surfaces here as a WebException and is ignored; any
                    // status other than 200 also leads to another try.
                    if (Request("GET", server + "/GetRevision.aspx/Refix.Test.A").Status == 200) return;
                }
                catch (WebException)
                {
                }
                Thread.Sleep(500);
            }
            throw new TimeoutException(server + " did not start.");
        }
    }

    /// <summary>
    /// An SMTP server on 127.0.0.1 that keeps the text of each message it is sent.
    /// </summary>
    public class Mailbox : IDisposable
    {
        /// <summary>
        /// Bound to the loopback address only; Dispose stops it, which ends the receive loop.
        /// </summary>
        private readonly TcpListener _listener;

        public Mailbox(int port)
        {
            Messages = new List<string>();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            // Runs as a background thread so that a blocked accept cannot keep the test process
            // alive.
            new Thread(Receive) { IsBackground = true }.Start();
        }

        public List<string> Messages { get; private set; }

        private void Receive()
        {
            try
            {
                // Serves one client at a time; stopping the listener makes the blocked accept
                // throw one of the caught exceptions, which ends the thread quietly.
                while (true)
                    using (var client = _listener.AcceptTcpClient())
                        Converse(client.GetStream());
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private void Converse(Stream stream)
        {
            var reader = new StreamReader(stream);
            // SMTP lines end in CRLF, and AutoFlush sends each reply as soon as it is written.
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
            try
            {
                writer.WriteLine("220 127.0.0.1");
                string line;
                // Every command except DATA and QUIT gets a plain 250 OK without being checked.
                while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                {
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 End with .");
                        var message = new StringBuilder();
                        // The message body is every line up to a lone "."; the terminator is not
                        // kept.
                        while ((line = reader.ReadLine()) != null && line != ".")
                            message.AppendLine(line);
                        // Additions to the list are serialized by a lock on the list itself.
                        lock (Messages)
                            Messages.Add(message.ToString());
                    }
                    writer.WriteLine("250 OK");
                }
                writer.WriteLine("221 Bye");
            }
            catch (IOException)
            {
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    public class Response
    {
        public int Status;
        public string ContentType;
        public string Location;
        public byte[] Body;

        public string Text
        {
            // Decodes Body as UTF-8 whatever the response's content type.
            get { return Encoding.UTF8.GetString(Body); }
        }
    }
}
