// Part of the device: counts the app's HTTP requests under way (through .NET's own
// HttpHandlerDiagnosticListener), so a command waits for the back office's answer before the
// screen is read, as a person waits while the phone shows "Loading...".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace SellOutApp.Device
{
    internal static class HttpInFlight
    {
        private static readonly ConcurrentDictionary<Activity, bool> open = new();
        private static readonly Lazy<IDisposable> subscription = new(() => DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    // The request's activity is current at both its start and its stop.
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start") open[Activity.Current] = true;
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") open.TryRemove(Activity.Current, out _);
                }), (name, _, _) => name.StartsWith("System.Net.Http.HttpRequestOut"));
        })));

        /// <summary>Requests sent and not yet answered (or failed).</summary>
        public static int Count
        {
            get { _ = subscription.Value; return open.Count; }
        }

        private sealed class Observer<T>(Action<T> next) : IObserver<T>
        {
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
