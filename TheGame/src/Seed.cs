/*
 * A falling seed goes through its queued collisions under a lock. At the first ground line it
 * touches, it works out how far along that line it landed. It then asks the factory for the plant
 * that matches its seed type at that point and marks itself for deletion. Saving writes the type
 * as an integer ahead of the base entity fields.
 */
using System;
using System.Xml;
using Physics2DDotNet;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// A falling seed. When it touches a ground line it takes root there as the flower, grass or
    /// tree of its type and removes itself.
    /// </summary>
    public class Seed : Entity
    {
        /// <summary>
        /// save writes these as their integer positions, so inserting or reordering members changes
        /// the numbers written for existing types.
        /// </summary>
        public enum SeedType
        {
            FLOWER,
            GRASS,
            SPIKY_GRASS,
            SMOKE_HOLE,
            BLUEBERRY_TREE,
            LINGON_TREE,
            CLOUDBERRY_TREE,
            STARBERRY_TREE,
            ONION_TREE
        }

        private SeedType m_seedType;

        public SeedType TheSeedType
        {
            get { return m_seedType; }
            set { m_seedType = value; }
        }

        public override void collisionHandling()
        {
            // Iterating under the list's lock means any additions made under the same lock can't
            // change the list mid-loop.
            lock (m_collisions)
            {
                foreach (CollisionEventArgs args in m_collisions)
                {
                    GroundLine line = args.Other.Tag as GroundLine;
                    // Collisions with anything but a ground line are ignored, and so is every
                    // collision once m_deleteMe is set.
                    if (line != null && !m_deleteMe)
                    {
                        // The fraction along the line is the distance from its previous node
                        // divided by its length.
                        float dx = m_body.State.Position.Linear.X - line.PreviousGroundNode.X;
                        float dy = m_body.State.Position.Linear.Y - line.PreviousGroundNode.Y;
                        float positionAtLine = (float)(Math.Sqrt(dx * dx + dy * dy) / line.Length);
                        takeRoot(line, positionAtLine);
                        deleteMe();
                    }
                }
            }
        }

        /// <summary>
        /// The three grass seeds share createGrass with a grass variant. The five tree seeds share
        /// createTree with the matching fruit type.
        /// </summary>
        private void takeRoot(GroundLine line, float positionAtLine)
        {
            GameEntityFactory factory = GameEntityFactory.Instance;
            if (m_seedType == SeedType.FLOWER)
                factory.createSimpleFlower(line, positionAtLine);
            else if (m_seedType == SeedType.GRASS)
                factory.createGrass(line, positionAtLine, Grass.GrassType.NORMAL);
            else if (m_seedType == SeedType.SPIKY_GRASS)
                factory.createGrass(line, positionAtLine, Grass.GrassType.SPIKY);
            else if (m_seedType == SeedType.SMOKE_HOLE)
                factory.createGrass(line, positionAtLine, Grass.GrassType.SMOKE_HOLE);
            else if (m_seedType == SeedType.BLUEBERRY_TREE)
                factory.createTree(line, positionAtLine, Fruit.FruitType.BLUEBERRY);
            else if (m_seedType == SeedType.LINGON_TREE)
                factory.createTree(line, positionAtLine, Fruit.FruitType.LINGON);
            else if (m_seedType == SeedType.CLOUDBERRY_TREE)
                factory.createTree(line, positionAtLine, Fruit.FruitType.CLOUDBERRY);
            else if (m_seedType == SeedType.STARBERRY_TREE)
                factory.createTree(line, positionAtLine, Fruit.FruitType.STARBERRY);
            else if (m_seedType == SeedType.ONION_TREE)
                factory.createTree(line, positionAtLine, Fruit.FruitType.ONION);
        }

        /// <summary>
        /// The type goes first, because SaveManager reads it before creating the seed.
        /// </summary>
        public override void save(XmlTextWriter writer)
        {
            XmlHelpWriter.write(writer, "type", (int)m_seedType);
            base.save(writer);
        }
    }
}
