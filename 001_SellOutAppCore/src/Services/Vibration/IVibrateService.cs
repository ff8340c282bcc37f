namespace SellOutApp.Core.Services.Vibration
{
    /// <summary>
    /// Add vibration support
    /// </summary>
    public interface IVibrateService
    {
        void VibrateShortly();
    }
}
