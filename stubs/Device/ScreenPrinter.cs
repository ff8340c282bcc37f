// What the person sees on the phone, as text: a view tree, one view a line, indented by depth:
// id name (from the app's Resource.Id), kind, text, state, image and colours.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SellOutApp.Device
{
    public static class ScreenPrinter
    {
        public static string IdName(int id)
        {
            if (id <= 0)
                return null;
            var name = ResourceRegistry.GetName(id);
            return string.IsNullOrEmpty(name) ? "#" + id : name;
        }

        public static void Print(View view, StringBuilder output, int depth = 1)
        {
            if (view == null)
                return;
            var line = new List<string>();
            var id = IdName(view.Id);
            if (id != null)
                line.Add(id);
            line.Add(view.GetType().Name);
            if (view is TextView text)
            {
                line.Add(Quote(text.Text));
                if (string.IsNullOrEmpty(text.Text) && !string.IsNullOrEmpty(text.Hint))
                    line.Add("hint " + Quote(text.Hint));
                if (text.TextColor is Color color)
                    line.Add("color " + Hex(color));
            }
            if (view is ImageView image && !string.IsNullOrEmpty(image.ImageDescription))
                line.Add("image " + image.ImageDescription);
            if (view.BackgroundColor is Color background)
                line.Add("background " + Hex(background));
            if (view is CompoundButton compound && compound.Checked)
                line.Add("checked");
            if (view.Visibility != ViewStates.Visible)
                line.Add(view.Visibility.ToString().ToLowerInvariant());
            if (!view.Enabled)
                line.Add("disabled");
            if (view is Spinner spinner)
            {
                var items = SpinnerItems(spinner);
                line.Add($"selected {spinner.SelectedItemPosition}");
                output.Append(' ', depth * 2).AppendLine(string.Join(" ", line));
                for (var i = 0; i < items.Count; i++)
                    output.Append(' ', depth * 2 + 2).AppendLine($"[{i}] {Quote(items[i])}{(i == spinner.SelectedItemPosition ? " *" : "")}");
                return;
            }
            output.Append(' ', depth * 2).AppendLine(string.Join(" ", line));
            if (view.Visibility != ViewStates.Visible)
                return;
            if (view is ViewGroup group)
            {
                var numbered = view is RecyclerView || view is AdapterView;
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);
                    if (numbered)
                        output.Append(' ', depth * 2 + 2).AppendLine($"[{i}]");
                    Print(child, output, depth + (numbered ? 2 : 1));
                }
            }
        }

        /// <summary>The texts a spinner's items show when it opens.</summary>
        public static List<string> SpinnerItems(Spinner spinner)
        {
            var texts = new List<string>();
            foreach (var item in spinner.DropDownViews())
                texts.Add(FirstText(item) ?? "");
            return texts;
        }

        public static string FirstText(View view)
        {
            if (view is TextView text)
                return text.Text;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var found = FirstText(group.GetChildAt(i));
                    if (found != null)
                        return found;
                }
            return null;
        }

        /// <summary>Every view of the tree, in the order a person reads them.</summary>
        public static IEnumerable<View> All(View view)
        {
            if (view == null)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in All(group.GetChildAt(i)))
                        yield return child;
        }

        static string Quote(string text) => text == null ? "\"\"" : "\"" + text.Replace("\n", "\\n") + "\"";

        static string Hex(Color color) => $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
    }
}
