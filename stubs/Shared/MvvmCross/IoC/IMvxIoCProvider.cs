// Stand-in for MvvmCross's IoC container interface (MvvmCross.IoC), with the members the app calls.
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type interfaceType, Type implementationType);
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;

        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);

        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }
}
