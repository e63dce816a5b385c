/*
 * Event data that records which kind of change happened to a ground line, either a moved position
 * or a deletion, set once at construction and readable afterward.
 */
using System;

namespace PerfectGameEngine
{
    public class GroundLineChangeEventArgs : EventArgs
    {
        public enum KindOfChange
        {
            Position,
            Deleted
        }

        private KindOfChange m_kindOfChange = KindOfChange.Position;

        public GroundLineChangeEventArgs(KindOfChange kindOfChange)
        {
            m_kindOfChange = kindOfChange;
        }

        public KindOfChange TheKindOfChange
        {
            get 
            { 
                return m_kindOfChange; 
            }
        }
    }
}
