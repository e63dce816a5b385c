/*
 * Writes the whole world to one XML file and rebuilds the world from such a file. save pauses the
 * world and writes ground nodes, ground lines, every entity as an element named by its full type
 * name, and the sea level. load parses the file first and returns silently if that fails.
 * Otherwise it resets the world and recreates everything in a fixed order: nodes; lines, which
 * refer to nodes by name; entities tag by tag, each made by a factory at (0, 0) and filled in by
 * its own load; the sea level; and finally postLoad on every entity. XmlHelpReader hands out
 * values in sequence after reset, so each element's reads must follow the order its save wrote
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;
using PerfectGameEngine;
using AdvanceMath;
using AdvanceMath.Geometry2D;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;

namespace TheGame
{
    class SaveManager
    {
        /// <summary>
        /// Pauses the world while writing and unpauses afterwards; if a write throws, the file is
        /// still closed and the world unpaused.
        /// </summary>
        public static void save(string filename)
        {
            World.Instance.Paused = true;
            // The file refers to ground nodes and lines by name: load looks up each line's end
            // nodes, and each plant's line, by the names stored here. So names are regenerated
            // before anything is written.
            World.Instance.generateUniqueNames();

            XmlTextWriter writer = new XmlTextWriter(filename, null);
            try
            {
                writer.WriteStartDocument();
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("root");

                // save ground nodes and lines
                writer.WriteStartElement("GroundNodes");
                writer.WriteComment("dummy"); // Need to have a comment otherwise the element will skip another tag when saving for some reason!
                List<GroundNode> gns = World.Instance.getGroundNodes();
                foreach (GroundNode gn in gns)
                {
                    gn.save(writer);
                }
                writer.WriteEndElement();
                writer.WriteStartElement("GroundLines");
                writer.WriteComment("dummy");
                List<GroundLine> gls = World.Instance.getGroundLines();
                foreach (GroundLine gl in gls)
                {
                    gl.save(writer);
                }
                writer.WriteEndElement();

                // save ents
                writer.WriteStartElement("Entities");
                writer.WriteComment("dummy");
                List<Entity> ents = World.Instance.getAllEnts();
                foreach (Entity e in ents)
                {
                    // The element name is the runtime type's full name, for example TheGame.Piece.
                    // load finds entities by these exact tags, so renaming or moving a class
                    // changes what load reads back. Types that load does not list are written but
                    // not restored.
                    writer.WriteStartElement(e.GetType().ToString());
                    e.save(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // Save other stuff
                writer.WriteStartElement("Sea");
                // load reads this back from the "Sea" tag with a single readFloat.
                XmlHelpWriter.write<float>(writer, "WaterLevel", Sea.Instance.Level);
                writer.WriteEndElement();

                // Closes root.
                writer.WriteFullEndElement();
            }
            finally
            {
                // Closed and unpaused even when a write throws.
                writer.Close();
                World.Instance.Paused = false;
            }
        }


        public static void load(string filename)
        {
            Logger.Instance.log("Trying to load " + filename);
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver stops the parser from fetching external resources, such as DTDs,
            // that the file refers to.
            xmlDocument.XmlResolver = null;
            try
            {
                // A missing or malformed file ends load here, before reset, so the current world
                // stays untouched.
                xmlDocument.Load(filename);
            }
            catch (Exception ex)
            {
                return;
            }

            // From here on the old world is gone. The center is set to a fixed point, and the
            // world stays paused until every entity exists.
            World.Instance.reset();
            World.Instance.CenterOfTheWorld = new Vector2(100, 10000);
            World.Instance.Paused = true;
            XmlNodeList xmlNodeList;
            XmlNodeList groundChildNodes;
            XmlNodeList nodesList;
            XmlNodeList linesList;

            // GetElementsByTagName matches at any depth, in document order.
            nodesList = xmlDocument.GetElementsByTagName("GroundNode");
            foreach (XmlNode nodeElement in nodesList)
            {
                // Get data for the nodes
                groundChildNodes = nodeElement.ChildNodes;
                XmlHelpReader.reset(); // Important!!!
                // After reset, the reader returns this element's fields in sequence: x, then y,
                // then the name.
                float x = XmlHelpReader.readFloat(groundChildNodes);
                float y = XmlHelpReader.readFloat(groundChildNodes);
                string name = XmlHelpReader.readString(groundChildNodes);

                // Create nodes and add them to the world
                GroundNode groundNode = GroundFactory.Instance.createGroundNode(x, y);
                // The saved name replaces whatever the factory assigned, so the lines below can
                // find this node by it.
                groundNode.Name = name;
            }

            // Iterate the lines
            linesList = xmlDocument.GetElementsByTagName("GroundLine");
            // Lines come after all nodes because each looks up its two endpoints by name. A line
            // saved with start n3 and end n7 needs nodes named n3 and n7 created above.
            foreach (XmlNode lineElement in linesList)
            {
                // Get data for the lines
                groundChildNodes = lineElement.ChildNodes;
                XmlHelpReader.reset();
                string startName = XmlHelpReader.readString(groundChildNodes);
                string endName = XmlHelpReader.readString(groundChildNodes);
                string lineName = XmlHelpReader.readString(groundChildNodes);
                // The fourth field is the line type, stored as an int and cast back.
                GroundLine.LineType lineType = (GroundLine.LineType)XmlHelpReader.readInt(groundChildNodes);

                // Create lines and add them to the world
                GroundNode startNode = World.Instance.getGroundNode(startName);
                GroundNode endNode = World.Instance.getGroundNode(endName);
                GroundLine groundLine = GroundFactory.Instance.createGroundLine(startNode, endNode, lineType);
                groundLine.Name = lineName;
            }




            XmlNodeList childNodes;


            // Each entity block repeats one pattern: reset the reader, create a default instance
            // at (0, 0) through the factory, then let its load read the rest of the element's
            // fields.
            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Player");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Player player = GameEntityFactory.Instance.createPlayer(0, 0);
                player.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Filur");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Filur filur = GameEntityFactory.Instance.createFilur(0, 0);
                // Only some factory results are checked for null. For these types, a null result
                // skips the element.
                if (filur != null)
                {
                    filur.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Elk");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Elk elk = GameEntityFactory.Instance.createElk(0, 0);
                if (elk != null)
                {
                    elk.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Snail");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Snail snail = GameEntityFactory.Instance.createSnail(0, 0);
                if (snail != null)
                {
                    snail.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Bird");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Bird bird = GameEntityFactory.Instance.createBird(0, 0);
                if (bird != null)
                {
                    bird.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Devo");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Devo devo = GameEntityFactory.Instance.createDevo(0, 0);
                if (devo != null)
                {
                    devo.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.MoveableObject");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                // Where a factory needs a kind up front, that int is read here first, so it must
                // be the first field the entity's save writes; the entity's load then starts from
                // the second field. Piece follows this: type, then onTower.
                MoveableObject.ObjectType objType = (MoveableObject.ObjectType)XmlHelpReader.readInt(childNodes);
                MoveableObject moveableObject = GameEntityFactory.Instance.createMoveableObject(0, 0, objType);
                if (moveableObject != null)
                {
                    moveableObject.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Boat");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Boat boat = GameEntityFactory.Instance.createBoat(0, 0);
                boat.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Seed");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Seed.SeedType type = (Seed.SeedType)XmlHelpReader.readInt(childNodes);
                Seed seed = GameEntityFactory.Instance.createSeed(0, 0, type);
                seed.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Fruit");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Fruit.FruitType type = (Fruit.FruitType)XmlHelpReader.readInt(childNodes);
                Fruit fruit = GameEntityFactory.Instance.createFruit(0, 0, type);
                if (fruit != null)
                {
                    fruit.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Cloud");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                int type = XmlHelpReader.readInt(childNodes);
                Cloud cloud = GameEntityFactory.Instance.createCloud(0, 0, type);
                cloud.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("PerfectGameEngine.HelpSign");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                string helpImageName = XmlHelpReader.readString(childNodes);
                HelpSign helpSign = GameEntityFactory.Instance.createHelpSign(0, 0, helpImageName);
                helpSign.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("PerfectGameEngine.GroundSafeZone");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                GroundSafeZone safeZone = GameEntityFactory.Instance.createGroundSafeZone(0, 0);
                safeZone.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Flower");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                // Plants attach to a ground line found by its saved name, so these blocks must
                // come after the ground line pass. The position float is read next, and both go to
                // the factory.
                GroundLine gl = World.Instance.getGroundLine(XmlHelpReader.readString(childNodes));
                float position = XmlHelpReader.readFloat(childNodes);
                Plant plant = GameEntityFactory.Instance.createSimpleFlower(gl, position);
                if (plant != null)
                {
                    plant.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Grass");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                // For grass, the kind comes before the line name and position.
                var grassType = (Grass.GrassType)XmlHelpReader.readInt(childNodes);
                GroundLine gl = World.Instance.getGroundLine(XmlHelpReader.readString(childNodes));
                float position = XmlHelpReader.readFloat(childNodes);
                Grass grass = GameEntityFactory.Instance.createGrass(gl, position, grassType);
                if (grass != null)
                {
                    grass.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.WaterTap");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var waterTap = GameEntityFactory.Instance.createWaterTap(0, 0);
                waterTap.load(childNodes);
            }

            // One zero-length world update runs after the entities above and before trees, pieces,
            // towers, doors, moon items and spawners are created. Moving it changes which entities
            // exist during that step.
            World.Instance.update(0);

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Tree");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                // Trees read their kind as a Fruit.FruitType, then the line name and position,
                // like the plants above.
                var treeType = (Fruit.FruitType)XmlHelpReader.readInt(childNodes);
                GroundLine gl = World.Instance.getGroundLine(XmlHelpReader.readString(childNodes));
                float position = XmlHelpReader.readFloat(childNodes);
                Tree tree = GameEntityFactory.Instance.createTree(gl, position, treeType);
                if (tree != null)
                {
                    tree.load(childNodes);
                }
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Piece");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var type = XmlHelpReader.readInt(childNodes);
                var piece = GameEntityFactory.Instance.createPiece(0, 0, (GameEntityFactory.PieceType)type);
                piece.load(childNodes);
            }
            
            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Tower");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var tower = GameEntityFactory.Instance.createTower(0, 0);
                tower.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Door");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var door = GameEntityFactory.Instance.createDoor(0, 0);
                door.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.FinalDoor");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var finalDoor = GameEntityFactory.Instance.createFinalDoor(0, 0);
                finalDoor.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.Moon");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var moon = GameEntityFactory.Instance.createMoon(0, 0);
                moon.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.MoonSign");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var moonSign = GameEntityFactory.Instance.createMoonSign(0, 0);
                moonSign.load(childNodes);
            }

            xmlNodeList = xmlDocument.GetElementsByTagName("TheGame.CreatureSpawner");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                var type = (CreatureSpawner.CreatureType)XmlHelpReader.readInt(childNodes);
                var spawner = GameEntityFactory.Instance.createCreatureSpawner(0, 0, type);
                spawner.load(childNodes);
            }

            // Normally there is one Sea element. With several, the last one's level wins.
            xmlNodeList = xmlDocument.GetElementsByTagName("Sea");
            foreach (XmlNode node in xmlNodeList)
            {
                childNodes = node.ChildNodes;
                XmlHelpReader.reset();
                Sea.Instance.Level = XmlHelpReader.readFloat(childNodes);
            }

            // postLoad runs only after every element has been created, so any links made there can
            // reach entities from any tag.
            List<Entity> ents = World.Instance.getAllEnts();
            foreach (Entity ent in ents)
            {
                ent.postLoad();
            }

            // Reached only when every step above succeeds. An exception earlier in this method
            // leaves the world paused.
            World.Instance.Paused = false;
            Logger.Instance.log("Loading finished!");
        }
    }
}
