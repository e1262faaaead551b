/*
 * The Platform fixture starts the platform replacement as a dotnet child process on a loopback
 * port and writes its JSON data file. Run launches the built program once per call with the launch
 * string, D10_DIR and any extra environment variables. Paths are derived from the test binary
 * folder, so the repository layout and build configuration must match. Tests read results back
 * from the data file, the d10_ files in Dir and the program's log.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelviNix.Tests
{
    /// <summary>
    /// The built program, the platform replacement started on a free local port with its data
    /// file, and a fresh folder for the terminal stand-in's batch and printer files.
    /// </summary>
    public sealed class Platform : IDisposable
    {
        private static readonly string Bin = AppContext.BaseDirectory;
        /// <summary>
        /// From root/tests/PelviNix.Tests/bin/Debug/net10.0/, five levels up is the repository
        /// root.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(Bin, "../../../../.."));
        /// <summary>
        /// The name of the configuration folder (such as Debug), so the program and the replacement
        /// are taken from the same build as the tests.
        /// </summary>
        private static readonly string Config = new DirectoryInfo(Bin).Parent!.Name;
        public static readonly string ProgramDir = Path.Combine(Root, "src", "bin", Config, "net10.0");
        public static readonly string LogFile = Path.Combine(ProgramDir, "logs", "log.txt");
        /// <summary>
        /// Read from the built PelviNix.dll so that Orders writes a version the program's check
        /// accepts.
        /// </summary>
        public static readonly string ProgramVersion =
            FileVersionInfo.GetVersionInfo(Path.Combine(ProgramDir, "PelviNix.dll")).FileVersion!;

        /// <summary>
        /// A new temporary folder for each fixture, holding platform.json and the d10_ files.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("pelvinix").FullName;
        public readonly string Url = "http://127.0.0.1:" + FreePort();
        public string DataFile => Path.Combine(Dir, "platform.json");
        private readonly Process _process;

        public Platform()
        {
            // Writes the data file before the readiness probe, whose /app/pos call reads the
            // version from it.
            Orders();
            var start = new ProcessStartInfo("dotnet") {RedirectStandardOutput = true};
            foreach (var arg in new[] {Path.Combine(Root, "stubs", "Platform", "bin", Config, "net10.0", "Platform.dll"),
                         "--urls", Url, "--data", DataFile})
                start.ArgumentList.Add(arg);
            _process = Process.Start(start)!;
            _process.BeginOutputReadLine();
            using var client = new HttpClient();
            // Polls up to 100 times, 200 ms apart (about 20 s). ContinueWith turns a refused
            // connection into false instead of an exception, and any HTTP answer ends the wait. If
            // no answer ever comes, the constructor still returns.
            for (var i = 0; i < 100 && !client.GetAsync(Url + "/app/pos").ContinueWith(t => t.IsCompletedSuccessfully).Result; i++)
                Thread.Sleep(200);
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port; it is released at once, so another process
            // could take it before it is used.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts the terminal from an empty batch and printer.</summary>
        public void Reset()
        {
            // Deletes only the d10_ files, leaving platform.json for the next Orders call.
            foreach (var file in Directory.GetFiles(Dir, "d10_*"))
                File.Delete(file);
        }

        public void Orders(params (string Token, string Amount, string Type, string Ins, string Seq)[] orders)
        {
            Data(ProgramVersion, orders);
        }

        public void Data(string version, params (string Token, string Amount, string Type, string Ins, string Seq)[] orders)
        {
            var all = new JsonObject();
            foreach (var o in orders)
                all[o.Token] = new JsonObject {["amount"] = o.Amount, ["paymentType"] = o.Type, ["insCount"] = o.Ins, ["seqNo"] = o.Seq};
            // Replaces the whole file, so earlier payments, rejects and daylight entries are gone.
            File.WriteAllText(DataFile, new JsonObject {["version"] = version, ["orders"] = all}.ToJsonString());
        }

        public JsonNode Read() => JsonNode.Parse(File.ReadAllText(DataFile))!;

        public JsonNode Order(string token) => Read()["orders"]![token]!;

        public string Printer => File.Exists(Path.Combine(Dir, "d10_printer.txt")) ? File.ReadAllText(Path.Combine(Dir, "d10_printer.txt")) : "";

        /// <summary>
        /// The tests treat the presence of the batch file as the terminal having been used.
        /// </summary>
        public bool TerminalUsed => File.Exists(Path.Combine(Dir, "d10_batch.txt"));

        public string Log => File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";

        /// <summary>
        /// Starts the program with the launch parameters, as the platform does, and waits for it to
        /// end by itself.
        /// </summary>
        public void Run(string launch, params (string Name, string Value)[] environment)
        {
            // Deleted first so that Log shows only this run.
            if (File.Exists(LogFile))
                File.Delete(LogFile);
            var start = new ProcessStartInfo("dotnet") {WorkingDirectory = Dir};
            start.ArgumentList.Add(Path.Combine(ProgramDir, "PelviNix.dll"));
            // A launch without api= gets "&uid=POS-7&api=" plus the replacement's URL appended;
            // one with its own api= is passed unchanged and gets no uid.
            start.ArgumentList.Add(launch.Contains("api=") ? launch : launch + "&uid=POS-7&api=" + Url);
            // Points the terminal at this fixture's Dir for its batch and printer files.
            start.Environment["D10_DIR"] = Dir;
            foreach (var (name, value) in environment)
                start.Environment[name] = value;
            using var process = Process.Start(start)!;
            // Fails the test if the program is still running after 90 s.
            Assert.True(process.WaitForExit(90000), "the program did not exit: " + launch);
        }

        public void Dispose()
        {
            // Kill(true) ends the replacement and its child processes before Dir is deleted.
            _process.Kill(true);
            _process.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
