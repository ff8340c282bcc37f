// Stand-in for MvvmCross's target binding factory registry (MvvmCross.Binding): the platform
// registers an adapter per (target type, property name); lookup walks base types and interfaces,
// names ignore case; a public writable property of that name is the fallback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Binding
{
    public static class MvxTargetBindingFactoryRegistry
    {
        static readonly Dictionary<(Type, string), Func<object, IMvxTargetBinding>> factories
            = new Dictionary<(Type, string), Func<object, IMvxTargetBinding>>();

        public static void Register(Type targetType, string propertyName, Func<object, IMvxTargetBinding> factory)
        {
            lock (factories)
                factories[(targetType, propertyName.ToLowerInvariant())] = factory;
        }

        /// <summary>The target binding for that property of the target, or null if none fits.</summary>
        public static IMvxTargetBinding Create(object target, string propertyName)
        {
            var key = propertyName.ToLowerInvariant();
            var type = target.GetType();
            var candidates = new List<Type>();
            for (var t = type; t != null; t = t.BaseType)
                candidates.Add(t);
            candidates.AddRange(type.GetInterfaces());

            lock (factories)
            {
                foreach (var candidate in candidates)
                    if (factories.TryGetValue((candidate, key), out var factory))
                        return factory(target);
            }

            var property = MvxPropertyFinder.Find(type, propertyName);
            return property != null && property.CanWrite && property.SetMethod?.IsPublic == true
                ? new MvxPropertyInfoTargetBinding(target, property)
                : null;
        }
    }

    public static class MvxPropertyFinder
    {
        /// <summary>A public instance non-indexed property, most derived first; exact name, else ignoring case.</summary>
        public static PropertyInfo Find(Type type, string name)
        {
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                for (var t = type; t != null; t = t.BaseType)
                {
                    var found = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, comparison));
                    if (found != null)
                        return found;
                }
            if (type.IsInterface)
                foreach (var i in type.GetInterfaces())
                {
                    var found = Find(i, name);
                    if (found != null)
                        return found;
                }
            return null;
        }
    }
}
