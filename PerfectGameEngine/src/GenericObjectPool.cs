/*
 * Keeps one count-limited factory per type T. createNewObject builds a new T while fewer than
 * MaxNrOfObjects are counted as outstanding, and returns default(T) once that limit is reached.
 * freeObject lowers the count so that another object may be created. Each closed generic type,
 * such as GenericObjectPool<Foo>, has its own static instance and its own counter.
 */
using System.Collections.Generic;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    public class GenericObjectPool<T> where T : new()
    {
        #region private variables
        private static GenericObjectPool<T> m_instance;

        private List<T> m_freeObjects = new List<T>();
        /// <summary>
        /// Number of objects handed out minus the number freed. Only createNewObject and freeObject
        /// change it.
        /// </summary>
        private int m_nrOfObjects = 0;
        private int m_maxNrOfObjects = 10000;
        #endregion

        #region constructors and class functions
        // singleton
        private GenericObjectPool()
        { }
        
        public static GenericObjectPool<T> Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GenericObjectPool<T>();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// With the default limit of 10000, the 10001st call made before any freeObject returns
        /// default(T), which is null for reference types, so callers must check for it.
        /// </summary>
        public T createNewObject()
        {
            T instance = default(T);

            if (m_nrOfObjects < m_maxNrOfObjects)
            {
                m_nrOfObjects++;
                instance = new T();
            }

            return instance;
        }

        public void freeObject(T instance)
        {
            m_nrOfObjects--;
        }

        #endregion

        /// <summary>
        /// Lowering this below the current count does not touch existing objects. It only makes
        /// further creation fail until enough are freed.
        /// </summary>
        public int MaxNrOfObjects
        {
            get
            {
                return m_maxNrOfObjects;
            }

            set
            {
                m_maxNrOfObjects = value;
            }
        }

        public int NrOfFreeObjects
        {
            get
            {
                return m_freeObjects.Count;
            }
        }

        public int TotalNrOfObjectsAllocated
        {
            get
            {
                return m_nrOfObjects;
            }
        }
    }
}
