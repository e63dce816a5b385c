/*
 * Carries the kind of change a GroundNode reports through ChangeEvent: a move, a deletion, or a
 * new next or previous neighbour. GroundLine uses it to choose between rebuilding and deleting
 * itself.
 */
using System;

namespace PerfectGameEngine
{
    public class GroundNodeChangeEventArgs : EventArgs
    {
        public GroundNodeChangeEventArgs(KindOfChange kindOfChange)
        {
            m_kindOfChange = kindOfChange;
        }

        public enum KindOfChange {Position, Deleted, NewNextNode, NewPreviousNode}
        private KindOfChange m_kindOfChange;

        public KindOfChange TheKindOfChange
        {
            get { return m_kindOfChange; }
        }
        
    }
}
