/*
 * Value converter that turns colour strings into Android colours, caching each parsed result in a
 * static dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Util;
using MvvmCross.Converters;
using SellOutApp.Core.Services.Theme;

namespace SellOutApp.Droid.Converters
{
    public class StringToColorConverter : MvxValueConverter<string, Color>
    {
        static Dictionary<string, Color> _cache = new Dictionary<string, Color>();

        protected override Color Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The literal text "ThemeWrapper.FontColor" stands for the current theme font
                // colour and is replaced by it before the lookup.
                if (value == "ThemeWrapper.FontColor")
                {
                    value = ThemeWrapper.FontColor;
                }

                if (!_cache.ContainsKey(value))
                {
                    _cache[value] = Color.ParseColor(value);
                }

                return _cache[value];
            }
            catch (Exception e)
            {
                // A null or unparsable value lands here and yields black; for example, "notacolor"
                // makes ParseColor throw.
                Log.Error("Android.Graphics.Color: ", e.ToString());
                return Color.Black;
            }
        }
    }
}
