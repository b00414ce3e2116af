/*
 * Runs the install and uninstall helper executables end to end under mono and checks both their
 * side effects and the one report each sends. Every test gets a fresh temp folder from the
 * constructor, holding copies of the helpers and their libraries, which Dispose deletes; HOME, the
 * config folder and Mono's registry all point inside it, so Values can read what a helper wrote
 * straight from Mono's file-based registry. Run starts an HTTP listener on a free loopback port,
 * hands its URL to the helper through PARSE_SERVER_URL, waits for the helper while dismissing any
 * Warning window with xdotool, and returns the single request it received.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Helpers
{
    /// <summary>
    /// Each helper exe runs under mono as a user runs it, from a fresh folder, with a
    /// private HOME and Mono registry, and reports to a loopback listener that stands in for the
    /// Parse backend. One class, so no two runs (and their Warning boxes) overlap.
    /// </summary>
    public class HelperRunTests : IDisposable
    {
        private const string Install = "REALShufflePlayerInstallHelper.exe";
        private const string Uninstall = "REALShufflePlayerUninstallHelper.exe";
        private const string Dll = "REALShufflePlayerShellExtension.dll";
        private const string Clsid = "{1a3dc3e0-e381-46f5-93cc-26f908ca07fc}";
        private const string Handler = @"*\shellex\ContextMenuHandlers\REAL Shuffle Player";
        private const string Approved = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";

        /// <summary>
        /// A new GUID per instance, and xUnit builds one instance per test, so no two tests share a
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "helpers-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by Run whenever it dismisses a Warning window and never reset, so in the uninstall
        /// test it covers both the install run and the uninstall run.
        /// </summary>
        private bool warned;

        public HelperRunTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "home"));
            // Helpers run from these copies, so a test can delete the DLL without touching the
            // build output.
            foreach (string file in new[] { Install, Uninstall, Dll, "SharpShell.dll", "Parse.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void InstallRegistersTheServerAndReportsTheVersion()
        {
            string posted = Run(Install, "Version1.2.3");

            Assert.False(warned);
            string inproc = Values("ClassesRoot", @"CLSID\" + Clsid + @"\InprocServer32");
            Assert.Contains("REALShufflePlayerShellExtension.ShellExtensionServer", inproc);
            Assert.Contains("file://" + Path.Combine(dir, Dll), inproc);
            Assert.Contains(Clsid, Values("ClassesRoot", Handler));
            Assert.Contains(Clsid, Values("LocalMachine", Approved));
            // The posted string is the request path, the application id header and the body joined
            // by spaces, so the JSON body starts right after the second space.
            Assert.StartsWith("/parse/classes/installClass YOUR_PARSE_APPLICATION_ID {", posted);
            Assert.Equal("1.2.3", Field(posted, "Version"));
            Assert.Equal(Environment.OSVersion.ToString(), Field(posted, "OS"));
            // Exactly 32 upper-case hex digits, the length of an MD5 hash written as hex.
            Assert.Matches("^[0-9A-F]{32}$", Field(posted, "anonId"));
        }

        [Fact]
        public void InstallWithoutVersionArgumentReportsUnknown()
        {
            Assert.Equal("Unknown", Field(Run(Install), "Version"));
        }

        [Fact]
        public void InstallWithoutDllWarnsRegistersNothingAndStillReports()
        {
            File.Delete(Path.Combine(dir, Dll));
            string posted = Run(Install, "Version1.2.3");

            Assert.True(warned);
            // With no DLL to register, the helper leaves Mono's registry folder uncreated.
            Assert.False(Directory.Exists(Path.Combine(dir, "registry")));
            Assert.Equal("1.2.3", Field(posted, "Version"));
        }

        [Fact]
        public void UninstallRemovesWhatInstallWroteThenReportsAndDeletesTheDll()
        {
            Run(Install);
            string pathInfo = Path.Combine(dir, "home", ".config", "REAL Shuffle Player", "path.info");
            Directory.CreateDirectory(Path.GetDirectoryName(pathInfo));
            // Seeds path.info in the private config folder with this test's folder; the assertions
            // below then expect both it and the DLL to be gone.
            File.WriteAllText(pathInfo, dir);

            string posted = Run(Uninstall, "Version1.2.3");

            Assert.False(warned);
            Assert.Null(Values("ClassesRoot", @"CLSID\" + Clsid));
            Assert.Null(Values("ClassesRoot", Handler));
            // The ?? "" covers the Approved key having been removed entirely, in which case Values
            // returns null.
            Assert.DoesNotContain(Clsid, Values("LocalMachine", Approved) ?? "");
            Assert.False(File.Exists(pathInfo));
            Assert.False(File.Exists(Path.Combine(dir, Dll)));
            Assert.StartsWith("/parse/classes/uninstallClass YOUR_PARSE_APPLICATION_ID {", posted);
            Assert.Equal("1.2.3", Field(posted, "Version"));
        }

        [Fact]
        public void UninstallWithoutDllOrPathInfoWarnsAndStillReports()
        {
            File.Delete(Path.Combine(dir, Dll));
            string posted = Run(Uninstall);

            Assert.True(warned);
            Assert.StartsWith("/parse/classes/uninstallClass ", posted);
            Assert.Equal("Unknown", Field(posted, "Version"));
        }

        /// <summary>
        /// Runs a helper to its end, pressing Return on each Warning box; returns the path, the
        /// application id header and the body of the one request it posted.
        /// </summary>
        private string Run(string exe, params string[] args)
        {
            // Binding to port 0 lets the system choose a free port, which is read and then
            // released for the HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Serves exactly one request on a pool thread: reads the whole body, answers 201 with
            // a small JSON object, and returns the path, header and body.
            Task<string> posted = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = 201;
                context.Response.Close(Encoding.UTF8.GetBytes("{\"objectId\":\"a1\"}"), false);
                return context.Request.Url.AbsolutePath + " " + context.Request.Headers["X-Parse-Application-Id"] + " " + body;
            });

            try
            {
                var start = new ProcessStartInfo("mono", exe + " " + string.Join(" ", args)) { UseShellExecute = false, WorkingDirectory = dir };
                // Makes Mono map paths without regard to case or backslashes, as on Windows.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                start.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
                start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(dir, "home", ".config");
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
                start.EnvironmentVariables["PARSE_SERVER_URL"] = "http://127.0.0.1:" + port + "/parse";
                using (Process process = Process.Start(start))
                {
                    // Polls every 250 ms; after 240 polls, about a minute, the helper is killed so
                    // a hung run cannot block the suite.
                    for (int i = 0; !process.WaitForExit(250); i++)
                    {
                        if (i == 240)
                            process.Kill();
                        // xdotool prints one window id per line for windows named exactly Warning;
                        // only the first gets Return on each poll, so several boxes are cleared
                        // over successive polls.
                        string box = Xdotool("search --name ^Warning$").Trim();
                        if (box.Length > 0)
                        {
                            warned = true;
                            Xdotool("key --window " + box.Split('\n')[0] + " Return");
                        }
                    }
                    Assert.Equal(0, process.ExitCode);
                }
                // The report may be posted just before exit, so up to five more seconds are
                // allowed; a helper that never posted fails here instead of hanging the test.
                Assert.True(posted.Wait(5000), exe + " posted no report");
                return posted.Result;
            }
            finally
            {
                // Runs even when an assertion fails, so the port is released before the next test.
                listener.Close();
            }
        }

        private static string Xdotool(string args)
        {
            var start = new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// The values of a registry key, null if there is no such key: Mono keeps each key as a
        /// folder named in lower case, its values in values.xml.
        /// </summary>
        private string Values(string hive, string key)
        {
            // For example, hive ClassesRoot with key CLSID\{id}\InprocServer32 maps to
            // registry/ClassesRoot/clsid/{id}/inprocserver32; the hive name keeps its case.
            string folder = Path.Combine(dir, "registry", hive, key.ToLowerInvariant().Replace('\\', '/'));
            if (!Directory.Exists(folder))
                return null;
            string file = Path.Combine(folder, "values.xml");
            // A key folder without values.xml gives an empty string, so a key that exists but has
            // no values is told apart from a missing one.
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static string Field(string json, string name)
        {
            // Takes the first "name":"value" pair with a string value; if there is none, the
            // unmatched group's Value is an empty string.
            return Regex.Match(json, "\"" + name + "\":\"([^\"]*)\"").Groups[1].Value;
        }
    }
}
