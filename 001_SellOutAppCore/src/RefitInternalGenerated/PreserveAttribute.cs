/*
 * Declares an internal marker attribute that can be placed on types, members, constructors,
 * interfaces and delegates; it carries two public boolean flags and has no behavior.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SellOutApp.Core.RefitInternalGenerated
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
