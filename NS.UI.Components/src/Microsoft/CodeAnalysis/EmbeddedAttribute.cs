using System.ComponentModel;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the attributed type is part of an embedded source package.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Interface |
        AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class EmbeddedAttribute : global::System.Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="EmbeddedAttribute"/> class.</summary>
        public EmbeddedAttribute()
        {
        }
    }
}
