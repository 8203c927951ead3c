using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The built server (ServiceConsole.exe exe) started under Mono in a fresh working folder,
    /// with its console at hand. Needs the stand-ins of stubs/start.sh running.
    /// </summary>
    public sealed class RunningService : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N"));
        public readonly DateTime Started = DateTime.Now.AddSeconds(-1);
        readonly Process process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public RunningService() : this(null) { }

        /// <summary>Lets the test put files into the working folder before the start.</summary>
        internal RunningService(Action<string> prepare)
        {
            string bin = Path.Combine(Root, "007_ServiceConsole/bin/Debug");
            foreach (string folder in new[] { "cfg", "querys", "web/html" })
                Directory.CreateDirectory(Path.Combine(Folder, folder));
            File.Copy(Path.Combine(bin, "config.ini"), Path.Combine(Folder, "config.ini"));
            Directory.CreateDirectory(Path.Combine(Folder, "users"));
            File.Copy(Path.Combine(bin, "users/users.usr"), Path.Combine(Folder, "users/users.usr"));
            foreach (string folder in new[] { "jobs", "DataSources", "querys" })
            {
                Directory.CreateDirectory(Path.Combine(Folder, folder));
                foreach (string file in Directory.GetFiles(Path.Combine(bin, folder)))
                    File.Copy(file, Path.Combine(Folder, folder, Path.GetFileName(file)));
            }
            prepare?.Invoke(Folder);
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "ServiceConsole.exe") + "\" exe")
            {
                WorkingDirectory = Folder, UseShellExecute = false,
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(start);
            // The console is also kept in wf-service.log in the temp folder, for a failed run.
            string log = Path.Combine(Path.GetTempPath(), "wf-service.log");
            File.WriteAllText(log, "");
            DataReceivedEventHandler keep = (s, e) => { if (e.Data != null) { lines.Add(e.Data); lock (lines) File.AppendAllText(log, e.Data + "\n"); } };
            process.OutputDataReceived += keep;
            process.ErrorDataReceived += keep;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitFor("max file l");
            for (int i = 0; i < 100 && !Get("/api/status").Contains("Running"); i++) Thread.Sleep(200);
        }

        /// <summary>Types a console command.</summary>
        public void Type(string command) => process.StandardInput.WriteLine(command);

        /// <summary>The first console line from now on that contains the text, or null after the wait.</summary>
        public string WaitFor(string text, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (lines.TryTake(out string line, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                if (line.Contains(text)) return line;
            return null;
        }

        public static string Get(string path, int port = 9084)
        {
            try { using (var web = new WebClient()) return web.DownloadString("http://127.0.0.1:" + port + path); }
            catch (WebException) { return ""; }
        }

        /// <summary>A REST call as the web front end makes it: {USID, Content} in, ApiResp out.</summary>
        public static JObject Post(string route, object content, string usid = "")
        {
            string body = JsonConvert.SerializeObject(new { USID = usid, Content = content is string ? content : JsonConvert.SerializeObject(content) });
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:9084/api/" + route);
            request.Method = "POST";
            request.KeepAlive = false;
            request.ContentType = "text/plain; charset=utf-8";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
            using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return JObject.Parse(reader.ReadToEnd());
        }

        public static string B64(string text) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));

        public bool Exited(int seconds) => process.WaitForExit(seconds * 1000);

        public void Dispose()
        {
            if (!process.HasExited) { Type("shutdown"); if (!Exited(20)) process.Kill(); }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
