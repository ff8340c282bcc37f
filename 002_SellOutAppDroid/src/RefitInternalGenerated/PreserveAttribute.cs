/*
 * Declares a sealed attribute with no behavior of its own, carrying two public boolean flags,
 * AllMembers and Conditional. It can be placed on types, constructors, methods, properties,
 * fields, events and delegates.
 */
#pragma warning disable
using System;

namespace SellOutApp.Droid.RefitInternalGenerated {
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    [global::System.AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PreserveAttribute : global::System.Attribute {
        
        //
        // Fields
        //
        public bool AllMembers;
        
        public bool Conditional;
    }
}
