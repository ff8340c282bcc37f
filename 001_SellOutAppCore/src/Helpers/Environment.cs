namespace SellOutApp.Core.Helpers
{
    /// <summary>
    /// Which back-office environment a build talks to.
    /// </summary>
    public enum Environment
    {
        Dev,
        Prod
    }
}
