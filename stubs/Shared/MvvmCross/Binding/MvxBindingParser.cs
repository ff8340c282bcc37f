// Stand-in for MvvmCross's binding text parser (MvvmCross.Binding): reads MvxBind texts such as
// "Click LoginCommand; Text 'literal'; TextColor 'ThemeWrapper.FontColor', Converter=StringToColor".
// Entries are separated by ';', options by ','; a source is a dotted path, a quoted literal
// ('..' or ".."), a number, true/false or null; options: Converter, ConverterParameter, Mode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MvvmCross.Binding
{
    public static class MvxBindingParser
    {
        public static IList<MvxBindingDescription> Parse(string text)
        {
            var result = new List<MvxBindingDescription>();
            foreach (var entry in SplitOutsideQuotes(text ?? string.Empty, ';'))
            {
                if (entry.Trim().Length == 0)
                    continue;
                result.Add(ParseEntry(entry));
            }
            return result;
        }

        static MvxBindingDescription ParseEntry(string entry)
        {
            var parts = SplitOutsideQuotes(entry, ',');
            var head = parts[0].Trim();
            var space = IndexOfWhiteSpace(head);
            var description = new MvxBindingDescription
            {
                TargetName = space < 0 ? head : head.Substring(0, space),
                SourcePath = string.Empty
            };
            var source = space < 0 ? string.Empty : head.Substring(space).Trim();
            if (TryParseLiteral(source, out var literal))
            {
                description.HasLiteral = true;
                description.Literal = literal;
            }
            else
            {
                // Here a function form such as ToUpper(Name), or an operator expression, is kept
                // whole as one source path. MvvmCross's Tibet parser reads such a form as a
                // converter applied to a path.
                description.SourcePath = source == "." ? string.Empty : source;
            }

            for (var i = 1; i < parts.Count; i++)
            {
                var option = parts[i];
                var eq = option.IndexOf('=');
                if (eq < 0)
                    throw new FormatException($"MvxBind: expected Key=Value in '{entry}'");
                var key = option.Substring(0, eq).Trim();
                var valueText = option.Substring(eq + 1).Trim();
                var value = TryParseLiteral(valueText, out var v) ? v : valueText;
                switch (key)
                {
                    case "Converter":
                        description.ConverterName = value?.ToString();
                        break;
                    case "ConverterParameter":
                        description.ConverterParameter = value;
                        break;
                    case "Mode":
                        description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value?.ToString() ?? "", true);
                        break;
                    // Here FallbackValue throws a FormatException like any other unknown key, so
                    // Parse fails on such a text. MvvmCross's Swiss parser accepts FallbackValue
                    // as an option.
                    default:
                        throw new FormatException($"MvxBind: unknown option '{key}' in '{entry}'");
                }
            }
            return description;
        }

        static bool TryParseLiteral(string text, out object value)
        {
            value = null;
            if (text.Length >= 2 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
            {
                value = Unescape(text.Substring(1, text.Length - 2));
                return true;
            }
            if (text == "true" || text == "false")
            {
                value = text == "true";
                return true;
            }
            if (text == "null")
                return true;
            if (text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '-'))
            {
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                    value = i;
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                    value = d;
                else
                    return false;
                return true;
            }
            return false;
        }

        static string Unescape(string text)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                    i++;
                sb.Append(text[i]);
            }
            return sb.ToString();
        }

        static int IndexOfWhiteSpace(string text)
        {
            for (var i = 0; i < text.Length; i++)
                if (char.IsWhiteSpace(text[i]))
                    return i;
            return -1;
        }

        static List<string> SplitOutsideQuotes(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0')
                {
                    if (c == '\\' && i + 1 < text.Length)
                    {
                        current.Append(c).Append(text[++i]);
                        continue;
                    }
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == separator)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString());
            return parts;
        }
    }
}
