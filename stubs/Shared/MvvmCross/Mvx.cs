// Stand-in for MvvmCross's static Mvx entry point (MvvmCross namespace): gives the IoC container.
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>The current container; created on first use, replaced by MvxIoCProvider.Initialize().</summary>
        public static IMvxIoCProvider IoCProvider => MvxIoCProvider.Instance;
    }
}
