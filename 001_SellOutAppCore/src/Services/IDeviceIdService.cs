namespace SellOutApp.Core.Services
{
    /// <summary>
    /// Gives the platform's identifier of this phone.
    /// </summary>
    public interface IDeviceIdService
    {
        string DeviceId { get; }
    }
}
