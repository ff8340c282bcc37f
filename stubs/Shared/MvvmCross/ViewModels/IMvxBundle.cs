// Stand-in for MvvmCross's IMvxBundle (MvvmCross.ViewModels): string values passed with navigation
// (the app only passes it through; the navigation service sends null).
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }
}
