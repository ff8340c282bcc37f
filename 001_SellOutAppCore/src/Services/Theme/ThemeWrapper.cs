/*
 * Gives static access to theme values through one IThemeService. The service comes from the
 * MvvmCross container when one is registered; otherwise it is built from the launch brand code. It
 * is cached after first use, so a later change to the brand code does not reload the theme.
 */
using MvvmCross;
using Xamarin.Essentials;

namespace SellOutApp.Core.Services.Theme
{
	public static class ThemeWrapper
	{
		private static IThemeService _themeService;

		private static IThemeService ThemeService
		{
			get
			{
				if (_themeService != null) return _themeService;

				// When no service is registered, TryResolve leaves the field null, which triggers
				// the fallback below.
				Mvx.IoCProvider.TryResolve(out _themeService);
				if (_themeService == null)
				{
					_themeService = new ThemeService(SettingsWrapper.LaunchBrandCode);
				}

				return _themeService;
			}
		}
		public static string FontColor
		{
			get
			{
				return ThemeService.FontColor;
			}
		}
		public static string DisabledFontColor
		{
			get
			{
				return ThemeService.DisabledFontColor;
			}
		}

		public static string FontName
		{
			get
			{
				return ThemeService.FontName;
			}
		}

		public static string BackgroundColorSplashAndroid
		{
			get
			{
				return ThemeService.BackgroundColorSplashAndroid;
			}
		}
	}
}
