// The phone's activity manager for the app's one task: starts activities from intents (flags
// NewTask+ClearTask, ClearTop, SingleTop; [Activity] NoHistory and LaunchMode), finishes them, drives
// their lifecycle and keeps the back stack. It is the Android stand-in's ActivityHost.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace SellOutApp.Device
{
    public sealed class ActivityStack : IActivityHost
    {
        enum State { Created, Started, Resumed, Paused, Stopped, Destroyed }

        private readonly UiThread ui;
        private readonly List<Activity> stack = new();
        private readonly Dictionary<Activity, State> states = new();

        /// <summary>Called (on the UI thread) with each activity just before it leaves the screen.</summary>
        public event Action<Activity> Leaving;

        /// <summary>Things the phone did that the person sees: "the app went to the background", ...</summary>
        public event Action<string> Happened;

        public ActivityStack(UiThread ui) { this.ui = ui; }

        /// <summary>True while the launcher (home screen) shows instead of the app.</summary>
        public bool InBackground { get; private set; }

        public IReadOnlyList<Activity> Activities => stack;

        public Activity Top => stack.Count == 0 ? null : stack[^1];

        public Activity CurrentActivity => Top;

        // Android processes starts and finishes after the caller's callback returns: so do we.
        public void StartActivity(Context from, Intent intent) => ui.Post(_ => Start(intent), null);

        public void Finish(Activity activity) => ui.Post(_ => DoFinish(activity), null);

        public static ActivityAttribute AttributeOf(Type activityType) => activityType.GetCustomAttribute<ActivityAttribute>(true);

        /// <summary>Starts an activity now (on the UI thread).</summary>
        public void Start(Intent intent)
        {
            var type = intent.ActivityType;
            if (type == null)
            {
                if (intent.Action == Intent.ActionMain && intent.HasCategory(Intent.CategoryHome))
                    GoToBackground();
                else
                    Happened?.Invoke("intent " + intent);
                return;
            }

            var attribute = AttributeOf(type);
            var launchMode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;
            var singleTop = launchMode == LaunchMode.SingleTop || flags.HasFlag(ActivityFlags.SingleTop);
            InBackground = false;

            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                // The task is emptied, then the new activity is its root.
                foreach (var old in stack.ToList())
                    Destroy(old);
            }
            else
            {
                // As on Android, a finishing instance is not reused: the start makes a new one.
                var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                if (existing != null && (flags.HasFlag(ActivityFlags.ClearTop) || launchMode is LaunchMode.SingleTask or LaunchMode.SingleInstance))
                {
                    foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList())
                        Destroy(above);
                    if (singleTop || launchMode is LaunchMode.SingleTask or LaunchMode.SingleInstance)
                    {
                        DeliverNewIntent(existing, intent);
                        return;
                    }
                    Destroy(existing);
                }
                else if (Top != null && Top.GetType() == type && singleTop && !Top.IsFinishing)
                {
                    DeliverNewIntent(Top, intent);
                    return;
                }
            }

            var previous = Top;
            if (previous != null)
                Pause(previous);

            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            stack.Add(activity);
            states[activity] = State.Created;
            activity.PerformCreate(null);
            if (stack.Contains(activity) && !activity.IsFinishing)
            {
                activity.PerformStart();
                states[activity] = State.Started;
                Resume(activity);
            }

            if (previous != null && stack.Contains(previous) && previous != Top)
            {
                Stop(previous);
                // A NoHistory activity leaves the stack as soon as another one covers it.
                if (AttributeOf(previous.GetType())?.NoHistory == true || previous.IsFinishing)
                    Destroy(previous);
            }
        }

        private void DeliverNewIntent(Activity activity, Intent intent)
        {
            var wasResumed = states[activity] == State.Resumed;
            if (wasResumed)
                Pause(activity);
            activity.Intent = intent;
            activity.PerformNewIntent(intent);
            if (!activity.IsFinishing)
                Bring(activity);
        }

        /// <summary>Makes the activity (now the top) visible and resumed.</summary>
        private void Bring(Activity activity)
        {
            if (states[activity] == State.Stopped)
            {
                activity.PerformRestart();
                states[activity] = State.Started;
            }
            if (states[activity] is State.Created or State.Paused)
            {
                if (states[activity] == State.Created)
                    activity.PerformStart();
                states[activity] = State.Started;
            }
            Resume(activity);
        }

        private void DoFinish(Activity activity)
        {
            if (!stack.Contains(activity))
                return;
            var wasTop = activity == Top;
            if (wasTop)
                Pause(activity);
            stack.Remove(activity);
            // The one below comes back after starts already asked for (a finishing activity may start another).
            if (wasTop)
                ui.Post(_ => { if (Top != null && !InBackground) Bring(Top); }, null);
            Destroy(activity);
            if (stack.Count == 0)
                Happened?.Invoke("the app closed (no activity left)");
        }

        /// <summary>The person pressed the phone's home button, or the app asked for the launcher.</summary>
        public void GoToBackground()
        {
            if (Top != null)
            {
                Pause(Top);
                Stop(Top);
            }
            InBackground = true;
            Happened?.Invoke("the app went to the background (launcher shown)");
        }

        /// <summary>The person tapped the app's icon: the task comes back.</summary>
        public bool BringToFront()
        {
            if (Top == null)
                return false;
            InBackground = false;
            Bring(Top);
            return true;
        }

        private void Resume(Activity activity)
        {
            if (states[activity] == State.Resumed || activity.IsFinishing || activity != Top)
                return;
            states[activity] = State.Resumed;
            activity.PerformResume();
        }

        private void Pause(Activity activity)
        {
            if (states[activity] != State.Resumed)
                return;
            Leaving?.Invoke(activity);
            states[activity] = State.Paused;
            activity.PerformPause();
        }

        private void Stop(Activity activity)
        {
            if (states[activity] is State.Stopped or State.Destroyed or State.Created)
                return;
            if (states[activity] == State.Resumed)
                Pause(activity);
            states[activity] = State.Stopped;
            activity.PerformStop();
        }

        private void Destroy(Activity activity)
        {
            if (!states.TryGetValue(activity, out var state) || state == State.Destroyed)
                return;
            Stop(activity);
            stack.Remove(activity);
            states[activity] = State.Destroyed;
            activity.PerformDestroy();
            states.Remove(activity);
        }

        /// <summary>Ends every activity (the phone switched off).</summary>
        public void Clear()
        {
            foreach (var activity in stack.AsEnumerable().Reverse().ToList())
                Destroy(activity);
        }
    }
}
