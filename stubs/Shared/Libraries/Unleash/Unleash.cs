// Stand-in for Unleash.Client: the types the app registers. No network: no toggle definitions are
// fetched, so every toggle reads as its default; the strategies work on the parameters given.
using System;
using System.Collections.Generic;
using System.Linq;
using Unleash.Strategies;

namespace Unleash
{
    public class UnleashContext
    {
        public string UserId { get; set; }
        public string SessionId { get; set; }
        public string RemoteAddress { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public interface IUnleashContextProvider
    {
        UnleashContext Context { get; }
    }

    public class UnleashSettings
    {
        public string AppName { get; set; } = "my-awesome-app";
        public string InstanceTag { get; set; } = Environment.MachineName;
        public Uri UnleashApi { get; set; }
        public TimeSpan? SendMetricsInterval { get; set; }
        public TimeSpan FetchTogglesInterval { get; set; } = TimeSpan.FromSeconds(30);
        public IUnleashContextProvider UnleashContextProvider { get; set; }
    }

    public interface IUnleash : IDisposable
    {
        bool IsEnabled(string toggleName);
        bool IsEnabled(string toggleName, bool defaultSetting);
    }

    public class DefaultUnleash : IUnleash
    {
        readonly Dictionary<string, IStrategy> strategies;

        public DefaultUnleash(UnleashSettings settings, params IStrategy[] strategies)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            // Only the strategies passed in are registered, and the last one of a name wins; the
            // library's DefaultUnleash also registers its built-in strategies.
            this.strategies = (strategies ?? new IStrategy[0]).GroupBy(s => s.Name).ToDictionary(g => g.Key, g => g.Last());
        }

        public UnleashSettings Settings { get; }

        /// <summary>The strategies registered, by name.</summary>
        public IReadOnlyDictionary<string, IStrategy> Strategies => strategies;

        public bool IsEnabled(string toggleName) => IsEnabled(toggleName, false);

        /// <summary>No toggle definitions exist without the server, so the default is the answer.</summary>
        public bool IsEnabled(string toggleName, bool defaultSetting) => defaultSetting;

        public void Dispose() { }
    }
}

namespace Unleash.Strategies
{
    public interface IStrategy
    {
        string Name { get; }
        bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context);
    }

    static class StrategyUtils
    {
        /// <summary>A stable number 1..100 for an id within a group.</summary>
        public static int Normalized(string id, string groupId)
        {
            unchecked
            {
                // This is FNV-1a over "groupId:id", not the MurmurHash3 that Unleash clients use,
                // so an id lands in a different bucket than it would with the library.
                uint hash = 2166136261;
                foreach (var c in $"{groupId}:{id}") { hash ^= c; hash *= 16777619; }
                return (int)(hash % 100) + 1;
            }
        }

        public static int Percentage(Dictionary<string, string> parameters) =>
            parameters != null && parameters.TryGetValue("percentage", out var text) && int.TryParse(text, out var value) ? value : 0;

        public static string Get(Dictionary<string, string> parameters, string key) =>
            parameters != null && parameters.TryGetValue(key, out var value) ? value : "";

        public static bool InList(string list, string value) =>
            !string.IsNullOrEmpty(value) && (list ?? "").Split(',').Select(s => s.Trim()).Contains(value);
    }

    public class DefaultStrategy : IStrategy
    {
        public string Name => "default";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) => true;
    }

    public class UserWithIdStrategy : IStrategy
    {
        public string Name => "userWithId";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) =>
            StrategyUtils.InList(StrategyUtils.Get(parameters, "userIds"), context?.UserId);
    }

    public class GradualRolloutUserIdStrategy : IStrategy
    {
        public string Name => "gradualRolloutUserId";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) =>
            !string.IsNullOrEmpty(context?.UserId) &&
            StrategyUtils.Percentage(parameters) > 0 &&
            StrategyUtils.Normalized(context.UserId, StrategyUtils.Get(parameters, "groupId")) <= StrategyUtils.Percentage(parameters);
    }

    public class GradualRolloutSessionIdStrategy : IStrategy
    {
        public string Name => "gradualRolloutSessionId";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) =>
            !string.IsNullOrEmpty(context?.SessionId) &&
            StrategyUtils.Percentage(parameters) > 0 &&
            StrategyUtils.Normalized(context.SessionId, StrategyUtils.Get(parameters, "groupId")) <= StrategyUtils.Percentage(parameters);
    }

    public class GradualRolloutRandomStrategy : IStrategy
    {
        readonly Random random = new Random();
        public string Name => "gradualRolloutRandom";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) =>
            StrategyUtils.Percentage(parameters) >= random.Next(1, 101);
    }

    public class ApplicationHostnameStrategy : IStrategy
    {
        public string Name => "applicationHostname";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) =>
            StrategyUtils.InList(StrategyUtils.Get(parameters, "hostNames").ToLowerInvariant(), Environment.MachineName.ToLowerInvariant());
    }

    public class RemoteAddressStrategy : IStrategy
    {
        public string Name => "remoteAddress";
        public bool IsEnabled(Dictionary<string, string> parameters, UnleashContext context) =>
            StrategyUtils.InList(StrategyUtils.Get(parameters, "IPs"), context?.RemoteAddress);
    }
}
