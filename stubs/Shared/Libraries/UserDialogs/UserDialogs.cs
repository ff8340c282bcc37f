// Stand-in for Acr.UserDialogs: the dialog interface and config types the app calls.
// Nothing here answers for the person: the Android stand-in implements IUserDialogs (shown on the
// device screen and answered there) and sets UserDialogs.Instance / UserDialogs.Factory.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        IDisposable ActionSheet(ActionSheetConfig config);
        IDisposable DatePrompt(DatePromptConfig config);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        /// <summary>The dialogs in use; set by the platform (directly or through Factory on Init).</summary>
        public static IUserDialogs Instance { get; set; }

        /// <summary>Seam for the platform: builds the implementation from the top-activity getter given to Init.</summary>
        public static Func<Func<object>, IUserDialogs> Factory { get; set; }

        /// <summary>The getter given to Init: the activity dialogs attach to.</summary>
        public static Func<object> TopActivity { get; private set; }

        public static void Init(Func<object> topActivityFactory)
        {
            TopActivity = topActivityFactory;
            if (Factory != null)
                Instance = Factory(topActivityFactory);
        }
    }

    public enum MaskType { None, Clear, Black, Gradient }

    public enum InputType { Default, Name, Number, DecimalNumber, Email, Password, NumericPassword, Phone, Url }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        /// <summary>Called with true for ok, false for cancel.</summary>
        public Action<bool> OnAction { get; set; }
    }

    public class PromptTextChangedArgs
    {
        public string Value { get; set; }
        public bool IsValid { get; set; } = true;
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public InputType InputType { get; set; } = InputType.Default;
        public int? MaxLength { get; set; }
        public Action<PromptTextChangedArgs> OnTextChanged { get; set; }
        public Action<PromptResult> OnAction { get; set; }

        /// <summary>
        /// For implementations: what the field holds after the person typed <paramref name="typed"/>:
        /// cut to MaxLength, then passed through OnTextChanged.
        /// </summary>
        public string ApplyTextChanged(string typed)
        {
            var value = typed ?? "";
            if (MaxLength.HasValue && value.Length > MaxLength.Value)
                value = value.Substring(0, MaxLength.Value);
            if (OnTextChanged != null)
            {
                var args = new PromptTextChangedArgs { Value = value };
                OnTextChanged(args);
                value = args.Value ?? "";
                if (MaxLength.HasValue && value.Length > MaxLength.Value)
                    value = value.Substring(0, MaxLength.Value);
            }
            return value;
        }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }
        public bool Ok { get; }
        public string Text { get; }
        public string Value => Text;
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string itemIcon = null)
        {
            Text = text;
            Action = action;
            ItemIcon = itemIcon;
        }
        public string Text { get; set; }
        public Action Action { get; set; }
        public string ItemIcon { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool UseBottomSheet { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public ActionSheetOption Destructive { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }
        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
        public bool IsCancellable { get; set; } = true;
        /// <summary>Called with the chosen date; on cancel with Ok false and the date it started with.</summary>
        public Action<DatePromptResult> OnAction { get; set; }

        /// <summary>For implementations: keeps a picked date within MinimumDate..MaximumDate.</summary>
        public DateTime Clamp(DateTime date)
        {
            if (MinimumDate.HasValue && date < MinimumDate.Value) date = MinimumDate.Value;
            if (MaximumDate.HasValue && date > MaximumDate.Value) date = MaximumDate.Value;
            return date;
        }
    }
}
