namespace SellOutApp.Core.Services
{
    /// <summary>
    /// The brands the app is built for; SettingsWrapper maps them to the codes 001..007 (Default
    /// has no code).
    /// </summary>
    public enum Brand
    {
        Default,
        Omega,
        Dralalin,
        Dorvera,
        Syrarex,
        Evbelor,
        Dortanor,
        Hamilton
    }
}
