#pragma warning disable
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marks a type as belonging to this assembly only, so it does not clash with same-named types
    /// in others.
    /// </summary>
    internal sealed partial class EmbeddedAttribute : System.Attribute
    {
    }
}
