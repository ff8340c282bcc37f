// Stand-in for Acr.UserDialogs' Android implementation: every dialog is an Android AlertDialog (the
// Android stand-in's dialogs, listed on DialogHost.OpenDialogs), shown over the top activity and
// answered by the person on the device: buttons, list items (action sheets), a text field (prompts,
// and date prompts as yyyy-MM-dd). DialogAnswers.Answer answers a dialog as the device's `dialog` command.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Acr.UserDialogs
{
    public class AndroidUserDialogs : IUserDialogs
    {
        public const string DateFormat = "yyyy-MM-dd";
        readonly Func<object> topActivity;
        Dialog loading;

        public AndroidUserDialogs(Func<object> topActivity)
        {
            this.topActivity = topActivity;
        }

        Context Context
        {
            get
            {
                try
                {
                    return topActivity?.Invoke() as Context ?? Application.Context;
                }
                catch (Exception)
                {
                    return Application.Context;
                }
            }
        }

        static void OnUiThread(Action action) => Looper.RunOnMain(action);

        /// <summary>Builds and shows the dialog on the UI thread; disposing dismisses it.</summary>
        IDisposable Show(Action<AlertDialog.Builder> build)
        {
            var shown = new Shown();
            OnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(Context);
                build(builder);
                shown.Dialog = builder.Create();
                if (!shown.Disposed)
                    shown.Dialog.Show();
            });
            return shown;
        }

        class Shown : IDisposable
        {
            public Dialog Dialog;
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
                OnUiThread(() => Dialog?.Dismiss());
            }
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
            => Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });

        public IDisposable Alert(AlertConfig config) => Show(b =>
        {
            b.SetTitle(config.Title);
            b.SetMessage(config.Message);
            b.SetPositiveButton(config.OkText, (s, e) => config.OnAction?.Invoke());
            b.SetOnCancelListener((s, e) => config.OnAction?.Invoke());
        });

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok", OnAction = () => done.TrySetResult(true) });
            cancelToken?.Register(() =>
            {
                dialog.Dispose();
                done.TrySetCanceled();
            });
            return done.Task;
        }

        public IDisposable Confirm(ConfirmConfig config) => Show(b =>
        {
            b.SetTitle(config.Title);
            b.SetMessage(config.Message);
            b.SetPositiveButton(config.OkText, (s, e) => config.OnAction?.Invoke(true));
            b.SetOnCancelListener((s, e) => config.OnAction?.Invoke(false));
            b.SetNegativeButton(config.CancelText, (s, e) => config.OnAction?.Invoke(false));
        });

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<PromptResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Answer(PromptResult result)
            {
                config.OnAction?.Invoke(result);
                done.TrySetResult(result);
            }
            var dialog = Show(b =>
            {
                var field = new EditText(Context) { Hint = config.Placeholder };
                field.Text = config.ApplyTextChanged(config.Text);
                // What the person types is cut to MaxLength and passed through OnTextChanged.
                field.TextChanged += (s, e) =>
                {
                    var value = config.ApplyTextChanged(field.Text);
                    if (value != field.Text)
                        field.Text = value;
                };
                b.SetTitle(config.Title);
                b.SetMessage(config.Message);
                b.SetView(field);
                b.SetPositiveButton(config.OkText, (s, e) => Answer(new PromptResult(true, field.Text)));
                b.SetOnCancelListener((s, e) => Answer(new PromptResult(false, field.Text)));
                b.SetNegativeButton(config.CancelText, (s, e) => Answer(new PromptResult(false, field.Text)));
            });
            cancelToken?.Register(() =>
            {
                dialog.Dispose();
                done.TrySetCanceled();
            });
            return done.Task;
        }

        /// <summary>The options, then the destructive one, as list items; Cancel as the negative button.</summary>
        public IDisposable ActionSheet(ActionSheetConfig config) => Show(b =>
        {
            var options = config.Options.ToList();
            if (config.Destructive != null)
                options.Add(config.Destructive);
            b.SetTitle(config.Title);
            if (config.Message != null)
                b.SetMessage(config.Message);
            b.SetItems(options.Select(o => o.Text).ToArray(), (s, e) => options[e.Which].Action?.Invoke());
            if (config.Cancel != null)
                b.SetNegativeButton(config.Cancel.Text, (s, e) => config.Cancel.Action?.Invoke());
            b.SetOnCancelListener((s, e) => config.Cancel?.Action?.Invoke());
        });

        /// <summary>A date typed as yyyy-MM-dd, kept within the minimum and maximum.</summary>
        public IDisposable DatePrompt(DatePromptConfig config) => Show(b =>
        {
            // The date is typed into a text field as yyyy-MM-dd, unlike Acr.UserDialogs on
            // Android, which shows a calendar date picker; a text that does not parse keeps the
            // starting date, and the time of day always comes from that starting date.
            var start = config.Clamp(config.SelectedDate ?? DateTime.Now);
            var field = new EditText(Context) { Hint = DateFormat.ToLowerInvariant() };
            field.Text = start.ToString(DateFormat, CultureInfo.InvariantCulture);
            b.SetTitle(config.Title);
            b.SetMessage($"{config.MinimumDate?.ToString(DateFormat, CultureInfo.InvariantCulture)} .. {config.MaximumDate?.ToString(DateFormat, CultureInfo.InvariantCulture)}");
            b.SetView(field);
            b.SetCancelable(config.IsCancellable);
            b.SetPositiveButton(config.OkText, (s, e) =>
            {
                var picked = DateTime.TryParseExact(field.Text?.Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? date.Add(start.TimeOfDay)
                    : start;
                config.OnAction?.Invoke(new DatePromptResult(true, config.Clamp(picked)));
            });
            if (config.IsCancellable)
            {
                b.SetNegativeButton(config.CancelText, (s, e) => config.OnAction?.Invoke(new DatePromptResult(false, config.SelectedDate ?? DateTime.Now)));
                b.SetOnCancelListener((s, e) => config.OnAction?.Invoke(new DatePromptResult(false, config.SelectedDate ?? DateTime.Now)));
            }
        });

        /// <summary>
        /// The mask type is ignored in this stub, and the spinner is a plain ProgressDialog;
        /// Acr.UserDialogs on Android draws its loading overlay with AndHUD and passes the mask
        /// type to it.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null) => OnUiThread(() =>
        {
            if (loading != null)
                return;
            var progress = new ProgressDialog(Context);
            progress.SetMessage(title ?? "Loading...");
            progress.SetCancelable(false);
            loading = progress;
            loading.Show();
        });

        public void HideLoading() => OnUiThread(() =>
        {
            loading?.Dismiss();
            loading = null;
        });
    }

    /// <summary>For the device: answers a dialog as the person would.</summary>
    public static class DialogAnswers
    {
        /// <summary>
        /// "ok" / "cancel", a button's or a list item's text, or else text typed into the dialog's field
        /// (a prompt's answer, a date as yyyy-MM-dd) followed by its positive button. False if it doesn't fit.
        /// </summary>
        public static bool Answer(AlertDialog dialog, string answer)
        {
            answer = answer?.Trim() ?? "";
            bool Is(string text) => string.Equals(text?.Trim(), answer, StringComparison.OrdinalIgnoreCase);
            bool Has(DialogButtonType type) => dialog.ButtonTexts.ContainsKey(type);

            if (Is("ok") && Has(DialogButtonType.Positive))
                return dialog.ClickButton(DialogButtonType.Positive);
            if (Is("cancel") && Has(DialogButtonType.Negative))
                return dialog.ClickButton(DialogButtonType.Negative);
            if (dialog.ButtonTexts.Any(p => Is(p.Value)))
                return dialog.ClickButton(dialog.ButtonTexts.First(p => Is(p.Value)).Key);
            if (dialog.Items.Any(Is))
                return dialog.ClickItem(dialog.Items.ToList().FindIndex(i => Is(i)));
            if (Is("cancel") && dialog.Cancelable)
            {
                dialog.Cancel();
                return true;
            }
            if (dialog.CustomView is EditText field && Has(DialogButtonType.Positive))
            {
                // Typed a character at a time, as a person does, so the field's filters see each keystroke.
                field.Text = "";
                foreach (var c in answer)
                    field.Text += c;
                return dialog.ClickButton(DialogButtonType.Positive);
            }
            return false;
        }
    }
}
