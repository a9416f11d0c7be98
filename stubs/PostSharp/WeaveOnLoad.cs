// Stand-in for PostSharp's build-time weaving: compiled into each project that imports PostSharp.targets,
// this module initializer weaves the assembly's aspects when the assembly is loaded.
namespace PostSharp.Aspects
{
    internal static class WeaveOnLoad
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            Weaver.Weave(typeof(WeaveOnLoad).Assembly);
        }
    }
}

#if !NET5_0_OR_GREATER
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
#endif
