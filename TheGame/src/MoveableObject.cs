/*
 * Marks an Entity as one of three object kinds and saves that kind as an integer ahead of the base
 * entity data; when deleted, it returns itself to a shared generic pool for reuse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml;
using PerfectGameEngine;
using AdvanceMath;

namespace TheGame
{
    public class MoveableObject : Entity
    {
        public enum ObjectType { STONE=0, LARGE_STONE=1, LOG=2 };
        ObjectType m_objectType;
        public MoveableObject() : base() 
        {
        }

        public ObjectType TheObjectType
        {
            get { return m_objectType; }
            set { m_objectType = value; }
        }

        public override void save(System.Xml.XmlTextWriter writer)
        {
            // The enum is stored as its int value (STONE 0, LARGE_STONE 1, LOG 2), so renumbering
            // the enum would change what existing saves mean.
            XmlHelpWriter.write(writer, "Type", (int)m_objectType);
            base.save(writer);
        }

        public override void load(System.Xml.XmlNodeList xmlNodeList)
        {
            base.load(xmlNodeList);
        }

        public override void deleteMe()
        {
            base.deleteMe();
            // Freed only after base.deleteMe, so the base cleanup is done before the pool can hand
            // this object out again.
            GenericObjectPool<MoveableObject>.Instance.freeObject(this);
        }
    }
}
