/*
 * Empty internal attribute type in Microsoft.CodeAnalysis that carries no data.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
    }
}
