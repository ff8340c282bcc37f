/*
 * Holds the shared Unleash feature-toggle client, resolved from the MvvmCross container when the
 * class is first used. It also defines a strategy that enables a toggle by comparing the context's
 * version property with the strategy's version parameter.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;
using Unleash;
using Unleash.Strategies;

namespace SellOutApp.Core.Services
{
    public static class UnleashProvider
    {
        public static IUnleash Unleash { get; set; } = Mvx.IoCProvider.Resolve<IUnleash>();
    }

    public class VersionStrategy : IStrategy
    {
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context)
        {
            if (context == null) return false;

            context.Properties.TryGetValue("version", out string version);
            parameters.TryGetValue("version", out string expectedResult);

            if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(expectedResult)) return false;

            // This is a substring test. Parameter "1.2.0,1.3.0" enables version "1.3.0", and
            // version "1.2" also matches inside "1.2.0". "*" enables any non-empty version.
            return expectedResult.Contains(version) || "*".Equals(expectedResult);
        }

        public string Name => "version-strategy";
    }
}
