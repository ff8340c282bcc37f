/*
 * Exposes the settings as one Newtonsoft JObject, which callers query by key.
 */
using Newtonsoft.Json.Linq;

namespace SellOutApp.Core.Services.Interfaces
{
    public interface ISettingsService
    {
        JObject Properties { get; }
    }
}
