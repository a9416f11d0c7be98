// Stand-in for PostSharp.Reflection (PostSharp): the project imports this namespace without using a type of it,
// and a namespace exists only through a type.
namespace PostSharp.Reflection
{
    internal static class NamespaceAnchor
    {
    }
}
