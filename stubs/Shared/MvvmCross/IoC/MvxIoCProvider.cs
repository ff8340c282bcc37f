// Stand-in for MvvmCross's IoC container (MvvmCross.IoC.MvxIoCProvider): registrations by type,
// new instance per Resolve for RegisterType, lazily created singletons, and constructor injection
// (the public constructor with the most resolvable parameters) for registered and unregistered classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace MvvmCross.IoC
{
    public class MvxIoCProvider : IMvxIoCProvider
    {
        static MvxIoCProvider instance;
        static readonly object instanceLock = new object();

        /// <summary>The current container (created on first use).</summary>
        public static IMvxIoCProvider Instance
        {
            get
            {
                lock (instanceLock)
                    return instance ?? (instance = new MvxIoCProvider());
            }
        }

        /// <summary>Starts a new, empty container and makes it current.</summary>
        public static IMvxIoCProvider Initialize()
        {
            lock (instanceLock)
                return instance = new MvxIoCProvider();
        }

        readonly object sync = new object();
        readonly Dictionary<Type, Func<object>> registrations = new Dictionary<Type, Func<object>>();

        public void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterType(typeof(TInterface), typeof(TType));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), () => constructor());

        public void RegisterType(Type interfaceType, Type implementationType)
            => Register(interfaceType, () => IoCConstruct(implementationType));

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => Register(typeof(TInterface), () => instance);

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            var lazy = new Lazy<object>(() => constructor(), LazyThreadSafetyMode.ExecutionAndPublication);
            Register(typeof(TInterface), () => lazy.Value);
        }

        void Register(Type type, Func<object> factory)
        {
            lock (sync)
                registrations[type] = factory;
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var resolved))
                return resolved;
            // MvvmCross throws MvxIoCResolveException here; this stub throws
            // InvalidOperationException.
            throw new InvalidOperationException($"MvxIoCProvider: cannot resolve {type.FullName}");
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var obj);
            resolved = obj as T;
            return ok && resolved != null;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> factory;
            lock (sync)
                registrations.TryGetValue(type, out factory);
            if (factory != null)
            {
                resolved = factory();
                return true;
            }
            // An unregistered class is built by constructor injection here, unlike MvvmCross,
            // whose TryResolve and Resolve succeed only for registered types; there IoCConstruct
            // is the call that builds unregistered classes.
            if (CanResolve(type))
            {
                resolved = IoCConstruct(type);
                return true;
            }
            resolved = null;
            return false;
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type) => CanResolve(type, new HashSet<Type>());

        bool CanResolve(Type type, HashSet<Type> visiting)
        {
            lock (sync)
                if (registrations.ContainsKey(type))
                    return true;
            // CanResolve also answers true for unregistered classes whose constructors can be
            // satisfied; in MvvmCross it answers only whether the type is registered.
            if (!IsConstructable(type) || !visiting.Add(type))
                return false;
            try
            {
                return PublicConstructors(type).Any(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, visiting)));
            }
            finally
            {
                visiting.Remove(type);
            }
        }

        static bool IsConstructable(Type type)
            => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
               && !type.IsArray && !typeof(Delegate).IsAssignableFrom(type) && PublicConstructors(type).Length > 0;

        static ConstructorInfo[] PublicConstructors(Type type) => type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            // The constructor whose parameters can all be resolved (or have defaults), most parameters first.
            var constructor = PublicConstructors(type)
                .Select(c => new { c, ps = c.GetParameters() })
                .Where(x => x.ps.All(p => p.HasDefaultValue || CanResolve(p.ParameterType)))
                .OrderByDescending(x => x.ps.Count(p => CanResolve(p.ParameterType)))
                .ThenByDescending(x => x.ps.Length)
                .Select(x => x.c)
                .FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException($"MvxIoCProvider: no constructor of {type.FullName} has resolvable parameters");

            var args = constructor.GetParameters()
                .Select(p => TryResolve(p.ParameterType, out var value) ? value : p.DefaultValue)
                .ToArray();
            try
            {
                return constructor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
