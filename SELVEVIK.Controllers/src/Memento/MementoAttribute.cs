/*
 * PostSharp method-boundary aspect that wraps an undo-recording session around a method of an
 * IMementoController. Entry activates recording; exit records a snapshot and then deactivates.
 * Build-time validation rejects static methods, constructors and types not implementing the
 * interface, and the casts to IMementoController in the handlers depend on that check.
 */
using PostSharp;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Aspects;
using System;
using System.Reflection;

namespace SELVEVIK.Controllers.Memento
{
    [Serializable]
    [MulticastAttributeUsage(MulticastTargets.Method, AllowMultiple = false, PersistMetaData = true)]
    public sealed class MementoAttribute : OnMethodBoundaryAspect
    {
        public override bool CompileTimeValidate(MethodBase method)
        {
            if (!method.IsStatic && !method.IsConstructor && typeof(IMementoController).IsAssignableFrom(method.DeclaringType))
            {
                return true;
            }
            else
            {
                Message.Write(MessageLocation.Of(method), SeverityType.Error, "MEMENTO", "Cannot apply MementoAttribute to method {0}.{1} because it is not an instance method of a type implementing IMementoController", method.DeclaringType.FullName, method.Name);
                return false;
            }
        }

        public override void OnEntry(MethodExecutionArgs args)
        {
            var mementoController = (IMementoController)args.Instance;
            mementoController.ActivateRecording();
        }

        public override void OnExit(MethodExecutionArgs args)
        {
            var mementoController = (IMementoController)args.Instance;
            // Record must run before DeactivateRecording, because Record captures only while the
            // recording count is above zero. In the reverse order, ending the outermost session
            // would drop the snapshot.
            mementoController.Record();
            mementoController.DeactivateRecording();
        }
    }
}
