// Stand-in for the Tesseract binding's Android part (Tesseract.Droid): TesseractApi deploys the
// app's Assets/tessdata to a data folder, Init checks the language's model is there, and SetImage
// runs Debian's `tesseract` command (package tesseract-ocr) on the image with the whitelist and page
// segmentation mode; Text holds what it read.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Android.Content;

namespace Tesseract.Droid
{
    public enum AssetsDeployment
    {
        /// <summary>Copies the models on every Init.</summary>
        OncePerInitialization,
        /// <summary>Copies a model only when it is not there yet.</summary>
        OncePerVersion,
    }

    public class TesseractApi : ITesseractApi
    {
        readonly Context context;
        readonly AssetsDeployment deployment;
        readonly object gate = new object();
        Task<bool> running;
        string language, whitelist;
        PageSegmentationMode? pageSegmentationMode;

        public TesseractApi(Context context, AssetsDeployment deployment)
        {
            this.context = context;
            this.deployment = deployment;
        }

        /// <summary>Where the models go: &lt;app data&gt;/tesseract/tessdata.</summary>
        public string DataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.DoNotVerify), "tesseract", "tessdata");

        public bool Initialized { get; private set; }

        public string Text { get; private set; }

        public async Task<bool> Init(string language, OcrEngineMode? mode = null)
        {
            this.language = language;
            await Task.Run(DeployAssets);
            Initialized = File.Exists(Path.Combine(DataPath, language + ".traineddata"));
            return Initialized;
        }

        void DeployAssets()
        {
            Directory.CreateDirectory(DataPath);
            foreach (var name in context.Assets.List("tessdata") ?? new string[0])
            {
                var target = Path.Combine(DataPath, name);
                if (deployment == AssetsDeployment.OncePerVersion && File.Exists(target))
                    continue;
                using var input = context.Assets.Open("tessdata/" + name);
                using var output = File.Create(target);
                input.CopyTo(output);
            }
        }

        public void SetWhitelist(string whitelist) => this.whitelist = whitelist;

        public void SetPageSegmentationMode(PageSegmentationMode mode) => pageSegmentationMode = mode;

        /// <summary>
        /// Reads the image. One tesseract runs at a time: a call made while one runs waits for that run
        /// and takes its Text instead of queuing another.
        /// </summary>
        public Task<bool> SetImage(byte[] data)
        {
            if (!Initialized)
                throw new InvalidOperationException("TesseractApi is not initialized");
            lock (gate)
            {
                if (running != null && !running.IsCompleted)
                    return running;
                return running = Recognise(data);
            }
        }

        async Task<bool> Recognise(byte[] data)
        {
            var image = Path.Combine(Path.GetTempPath(), $"tesseract-{Guid.NewGuid():N}.img");
            await File.WriteAllBytesAsync(image, data);
            try
            {
                var start = new ProcessStartInfo("tesseract")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                };
                // One thread, as on the phone: OpenMP's threads would spin against the app's captures.
                start.Environment["OMP_THREAD_LIMIT"] = "1";
                foreach (var argument in new[] { image, "stdout", "--tessdata-dir", DataPath, "-l", language })
                    start.ArgumentList.Add(argument);
                if (pageSegmentationMode.HasValue)
                {
                    start.ArgumentList.Add("--psm");
                    start.ArgumentList.Add(((int)pageSegmentationMode.Value).ToString());
                }
                if (!string.IsNullOrEmpty(whitelist))
                {
                    start.ArgumentList.Add("-c");
                    start.ArgumentList.Add("tessedit_char_whitelist=" + whitelist);
                }
                using var process = Process.Start(start);
                var output = process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEndAsync();
                await process.WaitForExitAsync();
                Text = (await output).Trim();
                if (process.ExitCode != 0)
                    Console.Error.WriteLine($"tesseract: exit {process.ExitCode}: {await errors}");
                return process.ExitCode == 0;
            }
            finally
            {
                File.Delete(image);
            }
        }
    }
}
