using System;

namespace SELVEVIK.Models
{
    /// <summary>
    /// What the save workflow is asked to do: whether to save, where and under which name, and
    /// the action that follows the save.
    /// </summary>
    public class SaveWorkflowPackage : ICloneable
    {
        /// <summary>
        /// The action run once the save workflow has finished.
        /// </summary>
        public enum Action
        {
            Nothing,
            Close,
            Load,
            Render,
            New,
            PackAndGo,
            Upload,
            OpenDefault
        }

        public string Name { get; set; }

        public string Location { get; set; }

        public bool SaveLocationRequired { get; set; }

        /// <summary>
        /// Null while the user has not been asked yet.
        /// </summary>
        public bool? SaveWanted { get; set; }

        public Action FinishedAction { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
