/*
 * Loads a brand theme from a JSON file embedded in the assembly, named Theme followed by the brand
 * code, or ThemeDefault.json when no code is given, and exposes the theme's fields. Any failure is
 * swallowed and leaves the earlier theme in place. On construction that theme is null, so every
 * getter then throws NullReferenceException.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using SellOutApp.Core.Themes;

namespace SellOutApp.Core.Services.Theme
{
	public class ThemeService : IThemeService
	{
		private WscTheme currentTheme;

		public ThemeService(string brandCode = null)
		{
			LoadTheme(brandCode);
		}

		public void LoadTheme(string brandCode = null)
		{
			try
			{
				var jsonFileName = string.Empty;
				if (string.IsNullOrWhiteSpace(brandCode))
				{
					jsonFileName = "ThemeDefault.json";
				}
				else
				{
					jsonFileName = $"Theme{brandCode}.json";
				}

				// The resource name must match the embedded path exactly. When it does not,
				// GetManifestResourceStream returns null, the StreamReader constructor throws, and
				// the catch below hides the error.
				using (var stream = new StreamReader(typeof(ThemeService).GetTypeInfo().Assembly.GetManifestResourceStream($"SellOutApp.Core.Themes.{jsonFileName}")))
				{
					var themeJson = stream.ReadToEnd();

					if (themeJson != null)
					{
						currentTheme = JsonConvert.DeserializeObject<WscTheme>(themeJson);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public string FontColor
		{
			get
			{
				return currentTheme.FontColor;
			}
		}

		public string FontName
		{
			get
			{
				return currentTheme.FontName;
			}
		}
		public string BackgroundColorSplashAndroid
		{
			get
			{
				return currentTheme.BackgroundColorSplashAndroid;
			}
		}

		public string DisabledFontColor
		{
			get
			{
				return currentTheme.DisabledFontColor;
			}
		}
	}
}
