/*
 * Value converter that supplies a typeface loaded from fonts/<launch brand code>.ttf in the app
 * assets, kept in a static cache keyed by that code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.Util;
using MvvmCross.Converters;
using SellOutApp.Core.Services;

namespace SellOutApp.Droid.Converters
{
    public class StringToFontConverter : MvxValueConverter<string, Typeface>
    {
        static Dictionary<string, Typeface> _cache = new Dictionary<string, Typeface>();

        protected override Typeface Convert(string fontName, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (!_cache.ContainsKey(SettingsWrapper.LaunchBrandCode))
                {
                    _cache[SettingsWrapper.LaunchBrandCode] = Typeface.CreateFromAsset(Application.Context.Assets, $"fonts/{SettingsWrapper.LaunchBrandCode}.ttf");
                }

                // The lookup uses fontName, so an entry is found only when fontName equals the
                // launch brand code; otherwise, or if the asset fails to load, the catch returns
                // Typeface.Default.
                return _cache[fontName];
            }
            catch (Exception e)
            {
                Log.Error("AndroidFont", e.ToString());
                return Typeface.Default;
            }
        }
    }
}
