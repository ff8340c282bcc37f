// The device's console: starts the phone with the app installed and reads the person's commands
// from standard input, one a line (see Device.cs). Options: --data DIR (the app-data folder, a fresh
// temporary one unless given), --config FILE (another appConfiguration.json: another brand's build).
using System;

namespace SellOutApp.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new DeviceOptions();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length: options.DataDir = args[++i]; break;
                    case "--config" when i + 1 < args.Length: options.ConfigFile = args[++i]; break;
                    case "--app" when i + 1 < args.Length: options.AppDir = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: Device [--data DIR] [--config appConfiguration.json]");
                        return 2;
                }
            }

            using var device = Device.Start(options);
            Console.Error.WriteLine($"[device] app data in {device.DataDir}; commands: screen, tap ID [N], type ID TEXT, pick ID N, dialog ANSWER, camera [FILE], code FORMAT TEXT, ocr LINE [LINE], back, launch, network on|off, location LAT LON, wait MS, quit");
            var echo = Console.IsInputRedirected;
            string line;
            while (!device.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (echo && line.Trim().Length > 0)
                    Console.WriteLine("> " + line.Trim());
                var output = device.Run(line);
                if (output.Length > 0)
                    Console.Write(output.EndsWith('\n') ? output : output + "\n");
                Console.Out.Flush();
            }
            return 0;
        }
    }
}
