// The phone, and the person holding it. Installs SellOutApp.Droid (its Assets and Resources) into an
// app-data folder, points the app's local data there, creates the Application and calls OnCreate,
// starts the MainLauncher activity, runs the app on one UI thread and takes a person's commands:
//   screen | tap ID [N] | type ID TEXT | pick ID N | dialog ANSWER | camera [FILE] | code FORMAT TEXT
//   ocr LINE [LINE] | back | launch | network on|off | location LAT LON | wait MS | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SkiaSharp;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace SellOutApp.Device
{
    public sealed class DeviceOptions
    {
        /// <summary>The app-data folder (the app's LocalApplicationData); a fresh temporary one when null.</summary>
        public string DataDir { get; set; }

        /// <summary>Another appConfiguration.json to install instead of the built one (another brand's build).</summary>
        public string ConfigFile { get; set; }

        /// <summary>Where the Droid build's Assets and Resources are (default: next to this program, else the Droid project).</summary>
        public string AppDir { get; set; }
    }

    public sealed class Device : IDisposable
    {
        private static Device running;

        private readonly UiThread ui = new();
        private readonly ActivityStack activities;
        private readonly List<string> happened = new();
        private readonly List<string> passedScreens = new();
        private readonly NetworkSwitch network = new();
        private byte[] scene;
        private string sceneName = "nothing";
        private long framesTaken;

        public string DataDir { get; }
        public Android.App.Application Application { get; private set; }

        private Device(string dataDir)
        {
            DataDir = dataDir;
            activities = new ActivityStack(ui);
        }

        /// <summary>Installs the app on a new device, starts it and waits until it settles.</summary>
        public static Device Start(DeviceOptions options = null)
        {
            options ??= new DeviceOptions();
            if (running != null)
                throw new InvalidOperationException("One device at a time: dispose the running one first.");
            var dataDir = Path.GetFullPath(options.DataDir ?? Path.Combine(Path.GetTempPath(), "sellout-device-" + Guid.NewGuid().ToString("N")[..8]));
            Directory.CreateDirectory(dataDir);
            var device = new Device(dataDir);
            running = device;
            try
            {
                device.Install(options);
                device.ui.Invoke(device.Boot);
                device.ui.WaitIdle();
            }
            catch
            {
                device.Dispose();
                throw;
            }
            return device;
        }

        // ---- installing and booting ----

        private string AppFolder => Path.Combine(DataDir, "app");

        private void Install(DeviceOptions options)
        {
            var source = FindBuild(options.AppDir);
            foreach (var part in new[] { "Assets", "Resources" })
                CopyTree(Path.Combine(source, part), Path.Combine(AppFolder, part));
            var manifest = new[] { Path.Combine(source, "AndroidManifest.xml"), Path.Combine(source, "Properties", "AndroidManifest.xml") }.FirstOrDefault(File.Exists);
            if (manifest != null)
                File.Copy(manifest, Path.Combine(AppFolder, "AndroidManifest.xml"), true);
            if (options.ConfigFile != null)
                File.Copy(options.ConfigFile, Path.Combine(AppFolder, "Assets", "appConfiguration.json"), true);

            // The app's local data (Akavache, Preferences, the copied configuration, the outbox) is
            // Environment's LocalApplicationData: $XDG_DATA_HOME on Linux.
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
        }

        /// <summary>The folder holding the Droid build's Assets and Resources.</summary>
        private static string FindBuild(string given)
        {
            bool IsBuild(string dir) => dir != null && Directory.Exists(Path.Combine(dir, "Assets")) && Directory.Exists(Path.Combine(dir, "Resources"));
            if (given != null)
                return IsBuild(given) ? given : throw new DirectoryNotFoundException("No Assets and Resources in " + given);
            if (IsBuild(AppContext.BaseDirectory))
                return AppContext.BaseDirectory;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var droid = Path.Combine(dir.FullName, "002_SellOutAppDroid");
                if (IsBuild(droid))
                    return droid;
            }
            throw new DirectoryNotFoundException("The Droid build's Assets and Resources were not found.");
        }

        private static void CopyTree(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        private static string PackageNameOf(string manifest)
        {
            if (!File.Exists(manifest))
                return "com.selloutapp.droid";
            var root = System.Xml.Linq.XDocument.Load(manifest).Root;
            return root?.Attribute("package")?.Value ?? "com.selloutapp.droid";
        }

        /// <summary>The app (installed with this program: the project references SellOutApp.Droid).</summary>
        private static Assembly AppAssembly => Assembly.Load("SellOutApp.Droid");

        /// <summary>On the UI thread: the phone's seams, the Application, then the launcher activity.</summary>
        private void Boot()
        {
            Looper.PrepareMainLooper(ui);
            MvvmCross.Base.MvxMainThread.Context = ui;
            ActivityHost.Current = activities;
            activities.Happened += Did;
            activities.Leaving += activity => passedScreens.Add(ActivityScreen(activity));

            Android.OS.Environment.StorageRoot = Directory.CreateDirectory(Path.Combine(DataDir, "device", "sdcard")).FullName;
            Android.Provider.Settings.Secure.DeviceAndroidId = AndroidId();
            Android.Hardware.Camera.FrameSource = TakeFrame;
            MobileBarcodeScanner.ShowingChanged += OnScannerShowingChanged;
            Toast.Shown += OnToast;

            DeviceHooks.DeviceName = "SellOut test phone";
            DeviceHooks.RequestPermission = AskPermission;
            DeviceHooks.Vibrated += OnVibrated;
            DeviceHooks.BrowserOpened += OnBrowserOpened;
            DeviceHooks.MailComposed += OnMailComposed;
            HttpClient.DefaultProxy = network;
            DeviceHooks.SetNetworkAccess(NetworkAccess.Internet);
            DeviceHooks.LastKnownLocation = null;

            ResourceRegistry.Install(AppAssembly.GetType("SellOutApp.Droid.Resource", true), Path.Combine(AppFolder, "Resources"), Path.Combine(AppFolder, "Assets"),
                PackageNameOf(Path.Combine(AppFolder, "AndroidManifest.xml")));

            var applicationType = AppAssembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(Android.App.Application).IsAssignableFrom(t)
                                                                         && t.GetCustomAttribute<ApplicationAttribute>() != null)
                                  ?? AppAssembly.GetTypes().First(t => !t.IsAbstract && typeof(Android.App.Application).IsAssignableFrom(t));
            var withHandle = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
            Application = withHandle != null
                ? (Android.App.Application)withHandle.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
                : (Android.App.Application)Activator.CreateInstance(applicationType);
            Application.OnCreate();

            LaunchApp();
        }

        /// <summary>The person taps the app's icon: the task comes back, or the MainLauncher activity starts.</summary>
        private void LaunchApp()
        {
            if (activities.BringToFront())
                return;
            var launcher = AppAssembly.GetTypes().First(t => ActivityStack.AttributeOf(t)?.MainLauncher == true && typeof(Activity).IsAssignableFrom(t));
            var intent = new Intent(Application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask);
            activities.Start(intent);
        }

        /// <summary>The phone's Android id: made once, kept in the device's folder.</summary>
        private string AndroidId()
        {
            var file = Path.Combine(DataDir, "device", "android_id");
            if (!File.Exists(file))
                File.WriteAllText(file, Convert.ToHexString(Guid.NewGuid().ToByteArray())[..16].ToLowerInvariant());
            return File.ReadAllText(file).Trim();
        }

        // When the scanner screen closes, the person lowers the phone: the camera sees nothing.
        private void OnScannerShowingChanged(object sender, EventArgs e)
        {
            if (MobileBarcodeScanner.Showing != null)
            {
                lastScanner = MobileBarcodeScanner.Showing;
                return;
            }
            if (lastScanner != null)
                passedScreens.Add(ScannerScreen(lastScanner));
            lastScanner = null;
            ShowNothing();
        }

        private MobileBarcodeScanner lastScanner;

        private void ShowNothing()
        {
            Volatile.Write(ref scene, null);
            sceneName = "nothing";
        }

        private void OnToast(string text) => Did("toast: " + text);
        private void OnVibrated(TimeSpan duration) => Did($"vibrate {duration.TotalMilliseconds:0} ms");
        private void OnBrowserOpened(Uri uri) => Did("browser " + uri);
        private void OnMailComposed(EmailMessage mail, string folder) => Did(
            $"mail to {string.Join(", ", mail.To ?? new List<string>())} \"{mail.Subject}\" with {mail.Attachments?.Count ?? 0} attachment(s) in {folder}");

        private void Did(string what)
        {
            lock (happened)
                happened.Add(what);
        }

        // ---- the camera ----

        private Bitmap TakeFrame()
        {
            Interlocked.Increment(ref framesTaken);
            var jpeg = Volatile.Read(ref scene);
            if (jpeg == null)
            {
                var blank = new SKBitmap(CameraScene.FrameWidth, CameraScene.FrameHeight);
                // With no scene, the camera gives a flat dark grey frame with no grain. A real
                // sensor's frames always carry some noise, even in the dark.
                blank.Erase(SKColors.DarkGray);
                return new Bitmap(blank);
            }
            byte[] take;
            lock (takes)
            {
                if (takesOf != jpeg)
                {
                    takesOf = jpeg;
                    Array.Clear(takes);
                }
                var i = Random.Shared.Next(takes.Length);
                // A take is made only the first time it is picked. The takes are cleared when the
                // scene's bytes change, so a scene has at most 16 distinct frames and they repeat.
                // A real camera's frames never repeat.
                take = takes[i] ??= Grainy(jpeg);
            }
            return new Bitmap(SKBitmap.Decode(take));
        }

        /// <summary>
        /// A camera never gives the same pixels twice: each frame is one of 16 takes of the scene, each
        /// with its own grain (every pixel mixed about one part in 20 with a random grey), picked at
        /// random. The OCR scan relies on it, reading frame after frame.
        /// </summary>
        private readonly byte[][] takes = new byte[16][];
        private byte[] takesOf;

        /// <summary>Grain: random greys, drawn faintly over each take at a random offset.</summary>
        private static readonly SKImage Grain = MakeGrain();

        private static SKImage MakeGrain()
        {
            var greys = new byte[256 * 256];
            new Random(1).NextBytes(greys);
            using var bitmap = new SKBitmap(new SKImageInfo(256, 256, SKColorType.Gray8, SKAlphaType.Opaque));
            System.Runtime.InteropServices.Marshal.Copy(greys, 0, bitmap.GetPixels(), greys.Length);
            return SKImage.FromBitmap(bitmap);
        }

        private static byte[] Grainy(byte[] jpeg)
        {
            using var frame = SKBitmap.Decode(jpeg);
            var offset = SKMatrix.CreateTranslation(Random.Shared.Next(256), Random.Shared.Next(256));
            using (var shader = Grain.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, offset))
            using (var paint = new SKPaint { Shader = shader, Color = SKColors.White.WithAlpha(12) })
            using (var canvas = new SKCanvas(frame))
                canvas.DrawPaint(paint);
            using var data = frame.Encode(SKEncodedImageFormat.Jpeg, 95);
            return data.ToArray();
        }

        /// <summary>Puts a scene in front of the camera and lets the app look at it for a few frames.</summary>
        private void Show(byte[] jpeg, string name)
        {
            var before = Interlocked.Read(ref framesTaken);
            Volatile.Write(ref scene, jpeg);
            sceneName = name;
            var waited = System.Diagnostics.Stopwatch.StartNew();
            while (Interlocked.Read(ref framesTaken) < before + 4 && waited.ElapsedMilliseconds < 8000)
                Thread.Sleep(20);
        }

        // ---- permissions ----

        private Task<PermissionStatus> AskPermission(string permission)
        {
            var answer = new TaskCompletionSource<PermissionStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            Looper.RunOnMain(() =>
            {
                // The question is an ordinary AlertDialog on the Application context, listed among
                // the app's dialogs and answered with the dialog command. Android asks in a
                // separate system activity, which pauses the app's activity in front while the
                // question is open.
                var builder = new AlertDialog.Builder(Application);
                builder.SetTitle("Permission");
                builder.SetMessage($"Allow SellOutApp to use: {permission}?");
                builder.SetPositiveButton("Allow", (s, e) => answer.TrySetResult(PermissionStatus.Granted));
                builder.SetNegativeButton("Deny", (s, e) => answer.TrySetResult(PermissionStatus.Denied));
                var dialog = builder.Create();
                // Back on the system's permission dialog denies.
                dialog.CancelEvent += (s, e) => answer.TrySetResult(PermissionStatus.Denied);
                dialog.Show();
            });
            return answer.Task;
        }

        // ---- what the person sees ----

        public string Screen()
        {
            var output = new StringBuilder();
            ui.Invoke(() =>
            {
                foreach (var passed in passedScreens)
                    output.Append("(shown before) ").Append(passed);
                passedScreens.Clear();

                var scanner = MobileBarcodeScanner.Showing;
                if (activities.InBackground || activities.Top == null)
                    output.AppendLine("screen: the phone's home screen (the app is not in front)");
                else if (scanner != null)
                    output.Append(ScannerScreen(scanner));
                else
                    output.Append(ActivityScreen(activities.Top));

                foreach (var dialog in OpenDialogs())
                    PrintDialog(dialog, output);

                lock (happened)
                {
                    foreach (var what in happened)
                        output.AppendLine("device: " + what);
                    happened.Clear();
                }
            });
            return output.ToString();
        }

        private string ScannerScreen(MobileBarcodeScanner scanner)
        {
            var output = new StringBuilder();
            output.AppendLine($"screen: scanner (over {activities.Top?.GetType().Name}), looking for {string.Join(", ", scanner.Options?.PossibleFormats ?? new List<ZXing.BarcodeFormat>())}; the camera sees {sceneName}");
            if (scanner.LastText != null)
                output.AppendLine($"  last read \"{scanner.LastText.Replace("\u001D", "<GS>")}\"");
            if (scanner.Overlay != null)
                ScreenPrinter.Print(scanner.Overlay, output);
            return output.ToString();
        }

        private static string ActivityScreen(Activity activity)
        {
            var output = new StringBuilder();
            output.AppendLine("screen: " + activity.GetType().Name);
            ScreenPrinter.Print(activity.ContentView, output);
            return output.ToString();
        }

        /// <summary>The dialogs on the screen: those of the activity in front (another activity's dialogs sit in its window, behind).</summary>
        private List<Dialog> OpenDialogs() => DialogHost.OpenDialogs.Where(d => d.IsShowing && (d.Context is not Activity owner || owner == activities.Top)).ToList();

        private static void PrintDialog(Dialog dialog, StringBuilder output)
        {
            output.AppendLine($"dialog: {dialog.GetType().Name}" + (string.IsNullOrEmpty(dialog.Title) ? "" : $" \"{dialog.Title}\""));
            if (!string.IsNullOrEmpty((dialog as AlertDialog)?.Message))
                output.AppendLine($"  message \"{((AlertDialog)dialog).Message}\"");
            if (dialog is AlertDialog alert)
            {
                if (alert.Items != null)
                    foreach (var item in alert.Items)
                        output.AppendLine($"  option \"{item}\"");
                if (alert.CustomView != null)
                    ScreenPrinter.Print(alert.CustomView, output, 1);
                foreach (var button in alert.ButtonTexts.OrderBy(b => b.Key))
                    output.AppendLine($"  button {button.Key.ToString().ToLowerInvariant()} \"{button.Value}\"");
            }
        }

        // ---- the person's commands ----

        /// <summary>Runs one command line and returns what it prints (empty when nothing to say).</summary>
        public string Run(string command)
        {
            command = command?.Trim() ?? "";
            if (command.Length == 0 || command.StartsWith("#"))
                return "";
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command[..space]).ToLowerInvariant();
            var rest = space < 0 ? "" : command[(space + 1)..].Trim();
            var args = Split(rest);

            string result;
            try
            {
                result = verb switch
                {
                    "screen" => Screen(),
                    "tap" => Act(() => Tap(Arg(args, 0), args.Count > 1 ? Number(args[1]) : (int?)null)),
                    "type" => Act(() => TypeText(Arg(args, 0), rest.Length > args[0].Length ? rest[(args[0].Length + 1)..] : "")),
                    "pick" => Act(() => Pick(Arg(args, 0), Number(Arg(args, 1)))),
                    "dialog" => Act(() => AnswerDialog(rest)),
                    "back" => Act(Back),
                    "launch" => Act(() => { LaunchApp(); return null; }),
                    "camera" => See(rest.Length == 0 ? null : CameraScene.FromFile(rest), rest.Length == 0 ? "nothing" : "the image " + rest),
                    "code" => See(CameraScene.Code(Arg(args, 0), rest[(args[0].Length)..].Trim()), $"a {args[0]} code"),
                    "ocr" => See(CameraScene.Text(args.ToArray()), "printed text: " + string.Join(" / ", args)),
                    "network" => Act(() => Network(Arg(args, 0))),
                    "location" => Act(() =>
                    {
                        DeviceHooks.LastKnownLocation = new Location(double.Parse(Arg(args, 0), CultureInfo.InvariantCulture), double.Parse(Arg(args, 1), CultureInfo.InvariantCulture));
                        return null;
                    }),
                    "wait" => Wait(Number(Arg(args, 0))),
                    "quit" => Quit(),
                    _ => "error: unknown command " + verb + " (screen, tap, type, pick, dialog, camera, code, ocr, back, launch, network, location, wait, quit)",
                };
            }
            catch (Exception e) when (e is ArgumentException or FormatException or IOException or InvalidOperationException)
            {
                result = "error: " + e.Message;
            }
            catch (Exception e)
            {
                // The app threw while handling the person's action (on a phone: a crash dialog).
                Console.Error.WriteLine("[device] the app threw: " + e);
                result = $"app error: {e.GetType().Name}: {e.Message}";
            }

            var output = new StringBuilder(result ?? "");
            while (ui.Errors.TryDequeue(out var error))
                output.AppendLine($"app error: {error.GetType().Name}: {error.Message}");
            return output.ToString();
        }

        public bool HasQuit { get; private set; }

        private string Quit()
        {
            HasQuit = true;
            return "";
        }

        private static List<string> Split(string text)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            var quoted = false;
            foreach (var c in text)
            {
                if (c == '"') { quoted = !quoted; continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (current.Length > 0) { parts.Add(current.ToString()); current.Clear(); }
                    continue;
                }
                current.Append(c);
            }
            if (current.Length > 0)
                parts.Add(current.ToString());
            return parts;
        }

        private static string Arg(List<string> args, int index)
            => index < args.Count ? args[index] : throw new ArgumentException("missing argument " + (index + 1));

        private static int Number(string text)
            => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : throw new ArgumentException("not a number: " + text);

        /// <summary>Runs the person's action on the UI thread, then waits until the app settles.</summary>
        private string Act(Func<string> action)
        {
            var result = ui.Invoke(action);
            WaitSettled();
            return result;
        }

        private string See(byte[] jpeg, string name)
        {
            Show(jpeg, name);
            WaitSettled();
            return null;
        }

        /// <summary>Waits until the UI thread is idle and the scanner's handlers (on its thread) are done.</summary>
        private void WaitSettled()
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            // A handler waiting for the person to answer a dialog is settled.
            // So is the person, while the screen shows "Loading..." (the app may be reading its store).
            bool Busy() => (MobileBarcodeScanner.Handling > 0 || HttpInFlight.Count > 0 || ui.Invoke(() => OpenDialogs().Any(d => d is ProgressDialog)))
                && waited.ElapsedMilliseconds < 20000
                && !ui.Invoke(() => OpenDialogs().Any(d => d is AlertDialog a && d is not ProgressDialog && (a.ButtonTexts.Count > 0 || a.Items != null || a.CustomView != null)));
            do
            {
                while (Busy())
                    Thread.Sleep(20);
                ui.WaitIdle();
            }
            while (Busy());
        }

        private string Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            WaitSettled();
            return null;
        }

        /// <summary>The views the person can touch now: the scanner's overlay, else the activity's.</summary>
        private View Root()
        {
            if (activities.InBackground || activities.Top == null)
                throw new InvalidOperationException("the app is not in front (launch brings it back)");
            if (OpenDialogs().Any())
                throw new InvalidOperationException("a dialog is open: answer it with dialog");
            var scanner = MobileBarcodeScanner.Showing;
            if (scanner != null)
                return scanner.Overlay ?? throw new InvalidOperationException("the scanner shows no views");
            return activities.Top.ContentView;
        }

        private List<View> Find(string id)
        {
            var number = int.TryParse(id, out var n) ? n : ResourceRegistry.GetId("id", id);
            if (number == 0)
                throw new ArgumentException("no id named " + id);
            var views = ScreenPrinter.All(Root()).Where(v => v.Id == number).ToList();
            return views.Count > 0 ? views : throw new ArgumentException($"no view {id} on this screen");
        }

        private string Tap(string id, int? index)
        {
            var views = Find(id);
            View target;
            if (index is int item && views[0] is Spinner spinner)
                return Pick(spinner, item);
            if (index is int position && views[0] is RecyclerView recycler)
            {
                recycler.LayoutItems();
                target = position < recycler.ChildCount ? recycler.GetChildAt(position) : throw new ArgumentException($"{id} has no item {position}");
            }
            else
            {
                var at = index ?? 0;
                target = at < views.Count ? views[at] : throw new ArgumentException($"there is no {id} number {at}");
            }
            return target.Tap() ? null : $"error: {id} does not take a tap (disabled or hidden)";
        }

        private string TypeText(string id, string text)
        {
            if (Find(id)[0] is not EditText field)
                throw new ArgumentException(id + " is not a text field");
            if (!field.Tap())
                return $"error: {id} does not take a tap (disabled or hidden)";
            // The whole text is set at once, replacing what the field held. A keyboard would
            // insert it one character at a time, giving one text change per key.
            field.Text = text;
            // Done is always sent after typing. On a phone the editor action only comes when the
            // person presses the keyboard's action key.
            field.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            return null;
        }

        private string Pick(string id, int item)
        {
            if (Find(id)[0] is not Spinner spinner)
                throw new ArgumentException(id + " is not a spinner");
            return Pick(spinner, item);
        }

        private static string Pick(Spinner spinner, int item)
        {
            var count = spinner.Adapter?.Count ?? 0;
            if (item < 0 || item >= count)
                throw new ArgumentException($"the list has {count} item(s)");
            return spinner.Pick(item) ? null : "error: the spinner does not take a pick (disabled or hidden)";
        }

        private string AnswerDialog(string answer)
        {
            var dialog = OpenDialogs().LastOrDefault(d => d is AlertDialog a && (a.ButtonTexts.Count > 0 || a.Items != null || a.CustomView != null)) as AlertDialog;
            if (dialog == null)
                return "error: no dialog waits for an answer";
            if (DialogAnswers.Answer(dialog, answer))
                return null;
            var options = dialog.ButtonTexts.Values.Concat(dialog.Items ?? Array.Empty<string>());
            return $"error: \"{answer}\" does not answer the dialog (ok, cancel, {string.Join(", ", options.Select(o => '"' + o + '"'))}, or a text for its field)";
        }

        private string Back()
        {
            var dialog = OpenDialogs().LastOrDefault();
            if (dialog != null)
            {
                // Back on a dialog that is not cancelable gives an error here. On Android the key
                // press is simply ignored and the dialog stays.
                if (!dialog.Cancelable)
                    return "error: the dialog is not dismissed by back: answer it with dialog";
                // Cancel, not Dismiss, so the dialog's cancel handlers run as they do when back
                // closes a cancelable dialog on a phone.
                dialog.Cancel();
                return null;
            }
            if (activities.InBackground || activities.Top == null)
                return null;
            var scanner = MobileBarcodeScanner.Showing;
            if (scanner != null)
            {
                scanner.Cancel();
                return null;
            }
            // Back with nothing else open goes to the activity in front. Finishing it or leaving
            // the app is up to that activity's back handling.
            activities.Top.PerformBackPressed();
            return null;
        }

        private string Network(string state)
        {
            var on = state.ToLowerInvariant() switch
            {
                "on" => true,
                "off" => false,
                _ => throw new ArgumentException("network on|off"),
            };
            network.On = on;
            // Off also reports NetworkAccess.None to the app. Requests still fail only through the
            // HTTP default proxy, since nothing else is cut.
            DeviceHooks.SetNetworkAccess(on ? NetworkAccess.Internet : NetworkAccess.None);
            Did("network " + (on ? "on" : "off"));
            return null;
        }

        public void Dispose()
        {
            if (running != this)
                return;
            try
            {
                ui.Invoke(() =>
                {
                    MobileBarcodeScanner.Showing?.Cancel();
                    activities.Clear();
                    // Switched off, no dialog stays on the screen (the next device would show it).
                    foreach (var dialog in DialogHost.OpenDialogs)
                        dialog.Dismiss();
                });
                ui.WaitIdle(100, 3000);
                // The process may start another device: the app's set-up, container and stores go
                // with this one (the app's own static caches, e.g. SettingsWrapper's, stay: same brand only),
                // but for the configuration file SettingsWrapper read, as a new process would read it anew.
                ui.Invoke(() =>
                {
                    typeof(SellOutApp.Core.Services.SettingsWrapper).GetField("_settingService", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
                    MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.Reset();
                    MvvmCross.IoC.MvxIoCProvider.Initialize();
                    MvvmCross.Base.MvxMainThread.Context = null;
                    Akavache.BlobCache.Shutdown();
                });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[device] on switching off: " + e.Message);
            }
            Android.Hardware.Camera.FrameSource = null;
            Android.Hardware.Camera.ReleaseAll();
            DeviceHooks.RequestPermission = null;
            Toast.Shown -= OnToast;
            MobileBarcodeScanner.ShowingChanged -= OnScannerShowingChanged;
            DeviceHooks.Vibrated -= OnVibrated;
            DeviceHooks.BrowserOpened -= OnBrowserOpened;
            DeviceHooks.MailComposed -= OnMailComposed;
            if (ActivityHost.Current == activities)
                ActivityHost.Current = null;
            ui.Dispose();
            running = null;
        }

        /// <summary>
        /// The phone's network: while off, every HTTP request goes to a proxy that isn't there, so it
        /// fails as it would without a network.
        /// </summary>
        private sealed class NetworkSwitch : IWebProxy
        {
            private static readonly Uri Nowhere = new("http://127.0.0.1:9/");
            public volatile bool On = true;
            public ICredentials Credentials { get; set; }
            /// <summary>
            /// Off sends each request to port 9 on the loopback address. The failure then comes
            /// when connecting to the proxy, where on a phone with no network it would come at name
            /// lookup, so the exception the app sees can differ. Only clients that use
            /// HttpClient.DefaultProxy go through this switch: a handler with its own proxy, or
            /// with UseProxy false, still reaches the network while off.
            /// </summary>
            public Uri GetProxy(Uri destination) => On ? destination : Nowhere;
            /// <summary>
            /// While on, every host is bypassed, so requests go out directly and the proxy Uri
            /// returned above is not used.
            /// </summary>
            public bool IsBypassed(Uri host) => On;
        }
    }
}
