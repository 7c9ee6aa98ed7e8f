using System;
using System.Diagnostics.CodeAnalysis;

namespace RefitInternalGenerated
{
    /// <summary>
    /// Marker attribute with no logic of its own. Its flags are public fields, so usages set them
    /// by name, for example [Preserve(AllMembers = true)]. Both default to false when omitted.
    /// </summary>
    [ExcludeFromCodeCoverage] 
    [AttributeUsage (AttributeTargets.Class
        | AttributeTargets.Struct
        | AttributeTargets.Enum
        | AttributeTargets.Constructor
        | AttributeTargets.Method
        | AttributeTargets.Property
        | AttributeTargets.Field
        | AttributeTargets.Event
        | AttributeTargets.Interface
        | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : System.Attribute
    {
        //
        // Summary:
        //     Flag to indicate whether all members of this object should be marked with the
        //     PreserveAttribute
        public bool AllMembers;

        //
        // Summary:
        //     Flag to indicate whether the access modifiers should be conditionally set
        public bool Conditional;
    }
}
