// Stand-in for MvvmCross's value converter registry (MvvmCross.Converters): converters by name,
// the class name less "Converter", as layouts name them (Converter=StringToColor).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Converters
{
    public static class MvxValueConverterRegistry
    {
        static readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();

        public static void Register(string name, IMvxValueConverter converter)
        {
            lock (converters)
                converters[name] = converter;
        }

        /// <summary>Registers one instance of every concrete IMvxValueConverter class with a parameterless constructor.</summary>
        public static void RegisterAll(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                         && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var name = type.Name.EndsWith("Converter", StringComparison.Ordinal)
                    ? type.Name.Substring(0, type.Name.Length - "Converter".Length)
                    : type.Name;
                Register(name, (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        /// <summary>The converter of that name, or null.</summary>
        public static IMvxValueConverter Find(string name)
        {
            lock (converters)
                return name != null && converters.TryGetValue(name, out var converter) ? converter : null;
        }
    }
}
