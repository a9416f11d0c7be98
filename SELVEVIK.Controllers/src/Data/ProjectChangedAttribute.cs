/*
 * PostSharp aspect for instance methods of IControllerData types: when a marked method exits, it
 * asks that object's DataController to check whether the project changed, and does nothing while
 * no DataController is set.
 */
using SELVEVIK.Common;
using PostSharp;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using System;
using System.Reflection;

namespace SELVEVIK.Controllers.Data
{
    [MulticastAttributeUsage(
        MulticastTargets.Method,
        PersistMetaData = true,
        AllowMultiple = false)]
    [Serializable]
    public sealed class ProjectChangedAttribute : OnMethodBoundaryAspect
    {
        public override bool CompileTimeValidate(MethodBase method)
        {
            // Static methods, constructors and types not implementing IControllerData are rejected
            // at build time with an error, so the cast in OnExit holds.
            if (!method.IsStatic && !method.IsConstructor && typeof(IControllerData).IsAssignableFrom(method.DeclaringType))
                return true;

            Message.Write(MessageLocation.Of(method), SeverityType.Error, "SAVING",
                          "Cannot apply SavingAttribute to method {0}.{1} because it is not an instance method of a type implementing IControllerData",
                          method.DeclaringType.FullName, method.Name);
            return false;
        }

        public override void OnExit(MethodExecutionArgs args)
        {
            var dataController = ((IControllerData)args.Instance).DataController;

            if (dataController == null)
                return;

            dataController.CheckProjectChanged();
        }
    }
}
