/*
 * Defines a closed set of dispatcher identifiers, each a fixed instance whose name string is
 * returned by ToString.
 */
namespace SELVEVIK.Common.Dispatch
{
    public class DispatcherId
    {
        /// <summary>
        /// Private constructor, so only the five static instances below exist, and equality is by
        /// reference since Equals is not overridden.
        /// </summary>
        DispatcherId(string name)
        {
            this.name = name;
        }

        public static readonly DispatcherId Logic = new DispatcherId("logicDispatcher");
        public static readonly DispatcherId Ui = new DispatcherId("uiDispatcher");
        public static readonly DispatcherId Slicer = new DispatcherId("slicerDispatcher");
        public static readonly DispatcherId Player = new DispatcherId("PlayerDispatcher");
        public static readonly DispatcherId PackAndGo = new DispatcherId("PackAndGoDispatcher");

        private readonly string name;

        public override string ToString()
        {
            return name;
        }
    }
}
