// Stand-in for PostSharp.Aspects (PostSharp): method boundary aspects, woven at run time with Harmony.
using HarmonyLib;
using PostSharp.Extensibility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace PostSharp.Aspects
{
    /// <summary>
    /// An attribute whose OnEntry runs before the marked method and OnExit after it returns or throws.
    /// </summary>
    public abstract class OnMethodBoundaryAspect : Attribute
    {
        /// <summary>
        /// Order among the aspects of one method: lower values enter first and exit last.
        /// </summary>
        public int AspectPriority { get; set; }

        /// <summary>
        /// Checked when the assembly is woven; false leaves the method unwoven.
        /// </summary>
        public virtual bool CompileTimeValidate(MethodBase method)
        {
            return true;
        }

        public virtual void OnEntry(MethodExecutionArgs args)
        {
        }

        public virtual void OnExit(MethodExecutionArgs args)
        {
        }
    }

    /// <summary>
    /// The call an aspect runs around.
    /// </summary>
    public class MethodExecutionArgs
    {
        /// <summary>
        /// The object the method runs on; null for a static method.
        /// </summary>
        public object Instance { get; set; }
    }

    /// <summary>
    /// Wraps every method that carries an OnMethodBoundaryAspect with its OnEntry and OnExit.
    /// </summary>
    public static class Weaver
    {
        private static readonly ConcurrentDictionary<MethodBase, OnMethodBoundaryAspect[]> aspects = new ConcurrentDictionary<MethodBase, OnMethodBoundaryAspect[]>();

        /// <summary>
        /// Validates and weaves all aspects of an assembly; an error message fails the weaving, as it fails PostSharp's build.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Weave(Assembly assembly)
        {
            var harmony = new Harmony("PostSharp." + assembly.GetName().Name);
            var prefix = new HarmonyMethod(typeof(Weaver).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static));
            var finalizer = new HarmonyMethod(typeof(Weaver).GetMethod(nameof(Finalizer), BindingFlags.NonPublic | BindingFlags.Static));
            var errors = Message.Errors.Count;

            foreach (var method in LoadableTypes(assembly).SelectMany(Methods))
            {
                try
                {
                    var methodAspects = method.GetCustomAttributes(typeof(OnMethodBoundaryAspect), false)
                        .Cast<OnMethodBoundaryAspect>()
                        .Where(a => a.CompileTimeValidate(method))
                        .OrderBy(a => a.AspectPriority)
                        .ToArray();
                    if (methodAspects.Length == 0)
                        continue;

                    aspects[method] = methodAspects;
                    harmony.Patch(method, prefix: prefix, finalizer: finalizer);
                }
                catch (Exception e) when (Unloadable(e))
                {
                    // Under Mono, Harmony cannot patch a method of a type in which some method names WPF types; it stays unwoven there.
                }
            }

            if (Message.Errors.Count != errors)
                throw new InvalidOperationException("Aspects of " + assembly.GetName().Name + " failed validation:" + Environment.NewLine + string.Join(Environment.NewLine, Message.Errors.Skip(errors)));
        }

        // Under Mono, types naming WPF types do not load; their methods cannot run there and stay unwoven.
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static IEnumerable<MethodInfo> Methods(Type type)
        {
            try
            {
                return type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            }
            catch (Exception e) when (Unloadable(e))
            {
                return Enumerable.Empty<MethodInfo>();
            }
        }

        private static bool Unloadable(Exception e)
        {
            return e is TypeLoadException || e is IOException;
        }

        private static void Prefix(object __instance, MethodBase __originalMethod, out MethodExecutionArgs __state)
        {
            __state = new MethodExecutionArgs { Instance = __instance };
            foreach (var aspect in Aspects(__originalMethod))
                aspect.OnEntry(__state);
        }

        private static void Finalizer(MethodBase __originalMethod, MethodExecutionArgs __state)
        {
            foreach (var aspect in Aspects(__originalMethod).Reverse())
                aspect.OnExit(__state);
        }

        private static OnMethodBoundaryAspect[] Aspects(MethodBase method)
        {
            return aspects[method];
        }
    }
}
