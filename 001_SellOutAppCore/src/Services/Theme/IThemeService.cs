namespace SellOutApp.Core.Services.Theme
{
    /// <summary>
    /// Service for loading themes by brand-code
    /// </summary>
    public interface IThemeService
    {
        string FontColor { get; }
        string DisabledFontColor { get; }
        string FontName { get; }
        string BackgroundColorSplashAndroid { get; }
        /// <summary>
        /// With no brand code a null is passed; what theme that loads is left to the
        /// implementation.
        /// </summary>
        void LoadTheme(string brandCode = null);
    }
}
