// Stand-in for Polenter SharpSerializer's Polenter.Serialization.ExcludeFromSerializationAttribute
// (not served): marks a property that SharpSerializer leaves out. No code here serializes with it.
using System;

namespace Polenter.Serialization
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExcludeFromSerializationAttribute : Attribute
    {
    }
}
