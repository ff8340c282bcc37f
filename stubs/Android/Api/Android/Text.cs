// Stand-in for Android.Text of Mono.Android: input types, input filters (applied to text as it is
// set), text-change event arguments and watchers.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768, TextFlagAutoComplete = 65536, TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextVariationUri = 16, TextVariationEmailAddress = 32, TextVariationPersonName = 96,
        TextVariationPassword = 128, TextVariationVisiblePassword = 144,
        NumberFlagSigned = 4096, NumberFlagDecimal = 8192, NumberVariationPassword = 16,
        DatetimeVariationDate = 16, DatetimeVariationTime = 32,
    }

    /// <summary>
    /// Filters text being put into a TextView: returns the replacement for source[start, end) going
    /// into dest[dstart, dend), or null to keep it as it is.
    /// </summary>
    public interface IInputFilter
    {
        string FilterFormatted(string source, int start, int end, string dest, int dstart, int dend);
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public string FilterFormatted(string source, int start, int end, string dest, int dstart, int dend)
        {
            var part = source.Substring(start, end - start);
            var upper = part.ToUpperInvariant();
            return upper == part ? null : upper;
        }
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }

        public string FilterFormatted(string source, int start, int end, string dest, int dstart, int dend)
        {
            var keep = Max - (dest.Length - (dend - dstart));
            if (keep <= 0) return "";
            if (keep >= end - start) return null;
            // Cuts at exactly keep characters, unlike Android's LengthFilter, which moves the cut
            // back by one so a surrogate pair is not split.
            return source.Substring(start, keep);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int beforeCount, int afterCount)
        {
            Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
        }
        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public interface IEditable
    {
        int Length();
        string ToString();
    }

    /// <summary>
    /// Holds a fixed string snapshot, unlike Android's Editable, which is mutable text that can be
    /// changed in place.
    /// </summary>
    internal sealed class Editable : IEditable
    {
        readonly string text;
        public Editable(string text) { this.text = text; }
        public int Length() => text.Length;
        public override string ToString() => text;
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public interface ITextWatcher
    {
        void BeforeTextChanged(string s, int start, int count, int after);
        void OnTextChanged(string s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
