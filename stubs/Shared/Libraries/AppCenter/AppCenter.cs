// Stand-in for Microsoft.AppCenter (+ .Analytics, .Crashes): starts only with a non-empty key; once
// started it logs what it is given (Console.Error and the optional AppCenter.LogSink), else drops it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly List<Type> services = new List<Type>();

        public static bool Configured { get; private set; }
        public static string UserId { get; private set; }

        /// <summary>Where the log lines go besides Console.Error (the device may show them).</summary>
        public static Action<string> LogSink { get; set; }

        public static void Start(string appSecret, params Type[] serviceTypes)
        {
            if (string.IsNullOrWhiteSpace(appSecret))
            {
                Console.Error.WriteLine("[AppCenter] no app secret: not started");
                return;
            }
            Configured = true;
            foreach (var type in serviceTypes.Where(t => t != null && !services.Contains(t)))
                services.Add(type);
            Log($"started with {string.Join(", ", services.Select(t => t.Name))}");
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            if (Configured) Log($"user id {userId}");
        }

        internal static bool IsStarted(Type service) => Configured && services.Contains(service);

        internal static void Log(string line)
        {
            var text = $"[AppCenter] {DateTime.Now:HH:mm:ss} {line}";
            Console.Error.WriteLine(text);
            LogSink?.Invoke(text);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Only writes a log line through AppCenter.Log, whereas the real Analytics.TrackEvent
        /// queues the event and sends it to the App Center service.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics))) return;
            var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            AppCenter.Log($"event {name}{props}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public byte[] Data { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { FileName = fileName, ContentType = "text/plain", Data = Encoding.UTF8.GetBytes(text ?? "") };

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType) =>
            new ErrorAttachmentLog { FileName = fileName, ContentType = contentType, Data = data };
    }

    public static class Crashes
    {
        /// <summary>
        /// Only logs the exception, its properties and its text attachments, whereas the real
        /// Crashes.TrackError uploads the error report and its attachments to App Center.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            if (!AppCenter.IsStarted(typeof(Crashes))) return;
            var text = new StringBuilder($"error {exception}");
            if (properties != null)
                foreach (var p in properties) text.Append($"\n  {p.Key}={p.Value}");
            if (attachments != null)
                foreach (var a in attachments.Where(a => a != null))
                    text.Append($"\n  attachment {a.FileName} ({a.ContentType}): {(a.ContentType == "text/plain" ? Encoding.UTF8.GetString(a.Data) : a.Data.Length + " bytes")}");
            AppCenter.Log(text.ToString());
        }
    }
}
