/*
 * Keeps an undo/redo history of cloned snapshots of a root object in a linked list, with Current
 * marking the state the caller is at. SetRootAndClearHistory must be called first; until then
 * recording is ignored and Undo/Redo return null. Recording sessions nest through a counter.
 * Record clones the root into a pending snapshot, and only when the outermost session ends is that
 * snapshot appended, discarding any redo states after Current.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Memento
{
    public class MementoManager<T> : IMementoManager<T>, IMementoManagerBase
        where T : class, ICloneable
    {
        /// <summary>
        /// Latest clone taken by Record, committed when the outermost session ends; it is not reset
        /// after being committed.
        /// </summary>
        private T temporaryRecordSource;
        private int recordingCounter;

        public T Root { get; private set; }
        public LinkedList<T> Mementos { get; private set; }
        public bool IsRecording { get { return recordingCounter > 0; } }
        public LinkedListNode<T> Current { get; private set; }

        public MementoManager()
        {
            Mementos = new LinkedList<T>();
            recordingCounter = 0;
        }

        public void SetRootAndClearHistory(T root)
        {
            if (root == null)
            {
                return;
            }

            Root = root;
            Mementos.Clear();
            // History starts with a clone rather than the root itself, so later edits to the root
            // leave the first snapshot untouched.
            var firstNode = new LinkedListNode<T>((T)root.Clone());
            Mementos.AddLast(firstNode);
            Current = firstNode;
        }

        public void ActivateRecording()
        {
            if (Root == null)
            {
                return;
            }

            recordingCounter++;
        }

        public void DeactivateRecording()
        {
            if (recordingCounter <= 0)
            {
                return;
            }

            recordingCounter--;

            if (temporaryRecordSource == null)
            {
                return;
            }

            if (IsRecording)
            {
                return;
            }

            var current = Current.Value;

            // Uses T's own Equals, which is reference equality unless T overrides it; a pending
            // snapshot equal to Current adds no entry.
            if (current.Equals(temporaryRecordSource))
            {
                return;
            }

            // Recording after an undo drops every redo state beyond Current. For example, history
            // A,B,C with Current at A becomes A plus the new snapshot.
            while (Current.Next != null)
            {
                Current.List.Remove(Current.Next);
            }

            Mementos.AddLast(new LinkedListNode<T>(temporaryRecordSource));
            Current = Mementos.Last;
        }

        public void Record()
        {
            if (!IsRecording)
            {
                return;
            }

            temporaryRecordSource = (T)Root.Clone();
        }

        public T Undo()
        {
            if (Current == null)
            {
                return null;
            }

            if (Current.Previous == null)
            {
                return null;
            }

            // Only moves the cursor and returns that snapshot; Root is not changed here, so the
            // caller must apply the returned state.
            Current = Current.Previous;
            return Current.Value;
        }

        public bool CanUndo()
        {
            if (Current == null)
            {
                return false;
            }

            return Current.Previous != null;
        }

        public T Redo()
        {
            if (Current == null)
            {
                return null;
            }

            if (Current.Next == null)
            {
                return null;
            }

            Current = Current.Next;
            return Current.Value;
        }

        public bool CanRedo()
        {
            if (Current == null)
            {
                return false;
            }

            return Current.Next != null;
        }
    }
}
