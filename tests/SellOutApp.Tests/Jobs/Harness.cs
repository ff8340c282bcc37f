// Test harness for the jobs: the back office (stubs/Servers) as a child process on free ports of
// this machine, the app's configuration pointed at it, and the device (stubs/Device) either
// in-process (the launch brand of the built configuration) or as a child process fed a script
// (another brand's build: the app's static settings keep the first configuration of a process).
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SellOutApp.Device;

namespace SellOutApp.Tests.Jobs
{
    /// <summary>A back office of a test class's own, stopped after the class.</summary>
    public sealed class OwnBackOffice : IDisposable
    {
        public BackOffice Office { get; } = new BackOffice();
        public void Dispose() => Office.Dispose();
    }

    public sealed class BackOffice : IDisposable
    {
        static readonly Lazy<BackOffice> shared = new(() => new BackOffice());
        /// <summary>One back office for the whole run; its state (devices, pairings, sales) is shared.</summary>
        public static BackOffice Shared => shared.Value;

        readonly Process process;
        readonly StringBuilder output = new();
        public int KonnectorPort { get; }
        public int RmisPort { get; }
        /// <summary>Pairing QR text of each seeded shop, as the back office prints it on start.</summary>
        public Dictionary<int, string> Qr { get; } = new();

        public string Output { get { lock (output) return output.ToString(); } }

        public BackOffice(params string[] options)
        {
            KonnectorPort = FreePort();
            RmisPort = FreePort();
            var dll = Path.Combine(Root, "stubs", "Servers", "bin", Configuration, "net10.0", "SellOutApp.Servers.dll");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in new[] { dll, "--urls", $"http://127.0.0.1:{KonnectorPort};http://127.0.0.1:{RmisPort}" }.Concat(options))
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Dispose();
            process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            var until = DateTime.Now.AddSeconds(30);
            while (!Output.Contains("Now listening") && DateTime.Now < until)
                Thread.Sleep(100);
            foreach (Match m in Regex.Matches(Output, @"^shop (\d+) .*\r?\n  QR (.*)$", RegexOptions.Multiline))
                Qr[int.Parse(m.Groups[1].Value)] = m.Groups[2].Value.TrimEnd();
        }

        /// <summary>The built appConfiguration.json, pointed at this back office, for a launch brand.</summary>
        public string Config(string brandCode = "003", Action<JObject> change = null)
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(Root, "002_SellOutAppDroid", "Assets", "appConfiguration.json")));
            config["launch_brand_code"] = brandCode;
            foreach (var key in new[] { "konnector_base_url", "konnector_dev_base_url", "konnector_qual_base_url" })
                config[key] = $"http://127.0.0.1:{KonnectorPort}/";
            config["base_url"] = $"http://127.0.0.1:{RmisPort}/";
            change?.Invoke(config);
            var file = Path.Combine(Path.GetTempPath(), $"sellout-config-{Guid.NewGuid():N}.json");
            File.WriteAllText(file, config.ToString());
            return file;
        }

        /// <summary>A fresh device of this brand, in-process, with camera and location granted and
        /// paired with the given shop: it stands on Home.</summary>
        public SellOutApp.Device.Device PairedDevice(int shopId, string brandCode = "003")
        {
            var device = SellOutApp.Device.Device.Start(new DeviceOptions { ConfigFile = Config(brandCode) });
            foreach (var command in PairingScript(shopId))
                device.Run(command);
            return device;
        }

        /// <summary>From a fresh start to Home: the permissions, the shop's QR and the form.</summary>
        public string[] PairingScript(int shopId) => new[]
        {
            "dialog ok", "dialog ok", "tap login_button", "code QR_CODE " + Qr[shopId],
            "type firstnameFieldEdit Anna", "type lastnameFieldEdit Muster", "type emailFieldEdit anna@example.com",
            "tap submitButton",
        };

        /// <summary>Runs the device program as a child process on a script and gives all it printed.</summary>
        public string RunDevice(string config, string dataDir, IEnumerable<string> commands)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Device.dll"), "--config", config, "--data", dataDir })
                start.ArgumentList.Add(arg);
            using var child = Process.Start(start);
            var read = child.StandardOutput.ReadToEndAsync();
            foreach (var command in commands.Append("quit"))
                child.StandardInput.WriteLine(command);
            child.StandardInput.Close();
            child.WaitForExit(180_000);
            return read.Result;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill(true);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        public static string Root
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "SellOutApp.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }
    }
}
