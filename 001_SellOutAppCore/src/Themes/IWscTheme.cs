namespace SellOutApp.Core.Themes
{
    /// <summary>
    /// Theme abstraction
    /// </summary>
    public interface IWscTheme
    {
        string FontName { get; }
        string FontColor { get; }
    }
}
