/*
 * Gives the Unleash feature-toggle client one shared context with empty user, session and address
 * and a properties map holding the app version.
 */
using System.Collections.Generic;
using SellOutApp.Core.Helpers;

namespace SellOutApp.Core.Services
{
    public class FeatureToggleContextProvider : Unleash.IUnleashContextProvider
    {
        private readonly Unleash.UnleashContext _context = new Unleash.UnleashContext()
        {
            UserId = string.Empty,
            SessionId = string.Empty,
            RemoteAddress = string.Empty,
            Properties = new Dictionary<string, string>(0),
        };

        public Unleash.UnleashContext Context
        {
            get
            {
                // Writes the "version" property from SettingsWrapper.Version on every read; the
                // same _context instance is returned each time.
                _context.Properties.AddOrUpdate("version", SettingsWrapper.Version);
                return _context;
            }
        }
    }
}
