/*
 * A level editor state that turns mouse and keyboard input into edits on the shared World, then
 * advances the simulation. Each update first tries to pick an entity under the pointer: a
 * physics-body hit test, then nearest-entity searches by group and type. In SELECTION_MODE it
 * drags or deletes the picked entity; in every other mode a left click spawns the kind chosen with
 * the scroll wheel at the pointer's world position. Latch fields turn held buttons and keys into
 * one-shot actions. setPhysics must be called before the first left click, because picking reads
 * m_physicsEngine.Bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerfectGameEngine;
using Physics2DDotNet;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using AdvanceMath;

namespace TheGame.Code.States
{
    public class EntityEditState : State
    {
        /// <summary>
        /// The kinds the editor can place. The declared order matters: the scroll wheel steps
        /// through it with ++ and --, and forward stepping wraps after the last entry. PLAYER is
        /// value 0, so it is the field's default choice.
        /// </summary>
        public enum EntityToCreate
        {
            PLAYER,
            /// <summary>
            /// No spawn branch matches this value, so a click only picks, and the picked entity can
            /// then be dragged or deleted.
            /// </summary>
            SELECTION_MODE,
            PIECE,
            FLOWER_SEED,
            GRASS_SEED,
            SPIKY_GRASS_SEED,
            SMOKE_HOLE,
            BLUEBERRY,
            LINGON,
            CLOUDBERRY,
            STARBERRY,
            ONION,
            FILUR_SPAWNER,
            BIRD_SPAWNER,
            SNAIL_SPAWNER,
            ELK_SPAWNER,
            FILUR,
            BIRD,
            SNAIL,
            ELK,
            DEVO,
            LOG,
            STONE,
            BIG_STONE,
            HUGE_STONE,
            BOAT,
            WATER_TAP,
            CLOUD,
            DOOR,
            FINAL_DOOR,
            MOON,
            MOON_SIGN,
            HELP_SIGN,
            SAFE_ZONE
        };

        /// <summary>
        /// Index into m_helpTexts used when a HELP_SIGN is spawned. Ctrl+scroll moves it together
        /// with m_pieceToCreate, but it clamps to 0..Count-1 instead of wrapping.
        /// </summary>
        private int m_helpTextNrToCreate = 0;
        /// <summary>
        /// Latch for P, so holding the key toggles pause only once until it is released.
        /// </summary>
        private bool m_pPressed = false;

        /// <summary>
        /// Text keys handed to createHelpSign. The list order is the order m_helpTextNrToCreate
        /// walks through.
        /// </summary>
        private List<String> m_helpTexts = new List<String>();

        /// <summary>
        /// Means the left button is held and a pick has already run. It starts true, so a button
        /// already down when the state starts triggers no pick until it has been released once.
        /// </summary>
        private bool m_mouseButtonPressed = true;
        /// <summary>
        /// Shared by F5 to F8: holding any one of them blocks every other save until all four are
        /// up.
        /// </summary>
        private bool m_saveKeyPressed = false;
        /// <summary>
        /// Shared by F9 to F12 in the same way as the save latch.
        /// </summary>
        private bool m_loadKeyPressed = false;
        /// <summary>
        /// Spawn latch. A spawn clears it and releasing the left button sets it again, so one click
        /// places one entity. The seed branches set it back at once.
        /// </summary>
        private bool m_readyToSpawnEntity = true;
        /// <summary>
        /// Survives across frames until the next left click, a right click, or a frame outside
        /// SELECTION_MODE clears it.
        /// </summary>
        private Entity m_selectedEntity;

        /// <summary>
        /// Supplied through setPhysics. It is only read when picking, to hit-test every body.
        /// </summary>
        protected PhysicsEngine m_physicsEngine;

        protected EntityEditState.EntityToCreate m_entityToCreate;
        protected GameEntityFactory.PieceType m_pieceToCreate = GameEntityFactory.PieceType.HEAD;
        /// <summary>
        /// Last frame's wheel value. Comparing against it gives the scroll direction.
        /// </summary>
        protected int m_oldScrollwheelValue;

        /// <summary>
        /// Fills m_helpTexts in a fixed order, which fixes what each help-text index means.
        /// </summary>
        public EntityEditState() : base()
        {
            m_helpTexts.Add("HelpGohome");
            m_helpTexts.Add("HelpJump");
            m_helpTexts.Add("HelpWalk");
            m_helpTexts.Add("HelpFly");
            m_helpTexts.Add("HelpPickup");
            m_helpTexts.Add("HelpEat");
            m_helpTexts.Add("HelpThrow");
            m_helpTexts.Add("HelpEnter");
            m_helpTexts.Add("HelpTurnCrank");
        }

        /// <summary>
        /// creationString is ignored. Entering only switches on the engine's stats display.
        /// </summary>
        public override void enter(string creationString)
        {
            PerfectGame.m_showStats = true;
        }

        public override void exit()
        {
        }

        /// <summary>
        /// The order matters. Picking runs before spawning, so in a spawn mode a click also picks,
        /// but the selection is dropped in the same frame. The world, wind and help updates run
        /// last, so anything spawned here is updated this frame with the possibly scaled dt.
        /// </summary>
        public override void update(float dt)
        {

            // add an entity where the pointer is
            MouseState mouseState = Mouse.GetState();
            // Pointer position in screen pixels.
            Vector2 pointerScreenPosition = new Vector2(mouseState.X, Mouse.GetState().Y);

            // Every placement, pick and drag below works in world coordinates.
            Vector2 pointerWorldPosition = View.Instance.screenToWorldCoordinate(pointerScreenPosition);
            // Runs every frame, not only when PageUp or PageDown change the sea level.
            World.Instance.changeWaterLevelPhysics();

            #region pick up entity
            // Fires only on the first frame of a press: m_mouseButtonPressed is false only after a
            // release has been seen.
            if (Mouse.GetState().LeftButton == ButtonState.Pressed &&
                 m_mouseButtonPressed == false)
            {
                // Cleared first, so clicking empty space ends with nothing selected.
                m_selectedEntity = null;
                // The loop never breaks. If several bodies contain the pointer, the last one in
                // Bodies order is selected.
                foreach (Body body in m_physicsEngine.Bodies)
                {
                    // Moves the world-space pointer into the body's local frame, because the shape
                    // is tested in body coordinates.
                    AdvanceMath.Vector2D pointerInBody = body.Matrices.ToBody * new AdvanceMath.Vector2D(pointerWorldPosition.X, pointerWorldPosition.Y);
                    IntersectionInfo info;
                    // A body counts only if it is collidable, its shape supports point tests, the
                    // point lies inside, and its Tag is an Entity.
                    if (body.IsCollidable && body.Shape.CanGetIntersection &&
                        body.Shape.TryGetIntersection(pointerInBody, out info) && body.Tag is Entity)
                    {
                        m_selectedEntity = body.Tag as Entity;
                    }
                }

                // Fallbacks for entities that may not be hit by the body test. Each is tried only
                // if nothing was found yet, so their order sets priority: help sign, safe zone,
                // water tap, spawner.
                if (m_selectedEntity == null)
                {
                    MeasureData result = World.Instance.findClosest("Signs", typeof(HelpSign), pointerWorldPosition, null);
                    // Only within 50 world units. For example, a sign 49 units away is picked and
                    // one 51 units away is not.
                    if (result.entity != null && result.distance < 50)
                    {
                        m_selectedEntity = result.entity;
                    }
                }

                if (m_selectedEntity == null)
                {
                    MeasureData result = World.Instance.findClosest("Plants", typeof(GroundSafeZone), pointerWorldPosition, null);
                    if (result.entity != null && result.distance < 50)
                    {
                        m_selectedEntity = result.entity;
                    }
                }

                if (m_selectedEntity == null)
                {
                    MeasureData result = World.Instance.findClosest("OtherObjects", typeof(WaterTap), pointerWorldPosition, null);
                    // Water taps get a wider 150-unit radius than the other fallbacks.
                    if (result.entity != null && result.distance < 150)
                    {
                        m_selectedEntity = result.entity;
                    }
                }

                if (m_selectedEntity == null)
                {
                    MeasureData result = World.Instance.findClosest("OtherObjects", typeof(CreatureSpawner), pointerWorldPosition, null);
                    if (result.entity != null && result.distance < 50)
                    {
                        m_selectedEntity = result.entity;
                    }
                }

                // Marks the button as held, so later frames neither pick again nor stop a drag
                // that is in progress.
                m_mouseButtonPressed = true;
            }
            else if (Mouse.GetState().LeftButton == ButtonState.Released)
            {
                // Re-arms picking for the next press and ends any drag.
                m_mouseButtonPressed = false;
            }

            #endregion
            #region update entity/create new entity

            // update entity position
            if (m_entityToCreate == EntityEditState.EntityToCreate.SELECTION_MODE)
            {
                // While the button stays down, the picked entity follows the pointer every frame.
                // With the pointer at world (300, -120), setPosition(300, -120) is called.
                if (m_mouseButtonPressed && m_selectedEntity != null)
                {
                    m_selectedEntity.setPosition(pointerWorldPosition.X, pointerWorldPosition.Y);
                    if (m_selectedEntity.TheBody != null)
                    {
                        // Called only when the entity has a physics body, on every dragged frame
                        // after the position is set.
                        Helper.clearAll(m_selectedEntity.TheBody);
                    }
                }

                // The reference is kept after deleteMe, so the call repeats on each frame Delete
                // stays down.
                if (Keyboard.GetState().IsKeyDown(Keys.Delete) && m_selectedEntity != null)
                {
                    m_selectedEntity.deleteMe();
                }
            }
            else
            {
                // Outside SELECTION_MODE nothing stays selected, so a click that both picks and
                // spawns never drags.
                m_selectedEntity = null;
            }
            #endregion

            // Right click drops the selection in any mode.
            if (Mouse.GetState().RightButton == ButtonState.Pressed)
            {
                m_selectedEntity = null;
            }

            #region switch between different entities

            // switch between entities to spawn
            if (Mouse.GetState().ScrollWheelValue < m_oldScrollwheelValue)
            {
                // Without LeftControl, the wheel moves through EntityToCreate. With it held, the
                // wheel moves through piece types and help texts instead.
                if (Keyboard.GetState().IsKeyUp(Keys.LeftControl))
                {
                    m_entityToCreate++;
                    // Past SAFE_ZONE, the last entry, the choice wraps to PLAYER.
                    if (m_entityToCreate > EntityEditState.EntityToCreate.SAFE_ZONE)
                    {
                        m_entityToCreate = EntityEditState.EntityToCreate.PLAYER;
                    }
                }
                else
                {
                    // Piece type and help-text index advance together on the same Ctrl+wheel step.
                    m_pieceToCreate++;
                    // Past BASE, the last piece type, the choice wraps to HEAD.
                    if (m_pieceToCreate > GameEntityFactory.PieceType.BASE)
                    {
                        m_pieceToCreate = GameEntityFactory.PieceType.HEAD;
                    }
                    // Clamps rather than wraps. With 9 texts, index 8 stays at 8 on further steps.
                    m_helpTextNrToCreate++;
                    if (m_helpTextNrToCreate >= m_helpTexts.Count)
                    {
                        m_helpTextNrToCreate = m_helpTexts.Count - 1;
                    }
                }
            }

            // Wheel movement the other way steps back through the same lists.
            if (Mouse.GetState().ScrollWheelValue > m_oldScrollwheelValue)
            {
                if (Keyboard.GetState().IsKeyUp(Keys.LeftControl))
                {
                    m_entityToCreate--;
                    // Going back past 0 stays at PLAYER, unlike the forward direction, which wraps
                    // from SAFE_ZONE to PLAYER.
                    if (m_entityToCreate < 0)
                    {
                        m_entityToCreate = EntityEditState.EntityToCreate.PLAYER;
                    }
                }
                else
                {
                    m_pieceToCreate--;
                    m_helpTextNrToCreate--;
                    // The piece type wraps backwards from HEAD to BASE.
                    if (m_pieceToCreate < 0)
                    {
                        m_pieceToCreate = GameEntityFactory.PieceType.BASE;
                    }
                    if (m_helpTextNrToCreate < 0)
                    {
                        // The help-text index stays at 0 instead of wrapping.
                        m_helpTextNrToCreate = 0;
                    }
                }
            }

            // Stored after both comparisons, so each frame moves at most one step, however far the
            // wheel turned.
            m_oldScrollwheelValue = Mouse.GetState().ScrollWheelValue;
            #endregion
            // Runs whenever the button is down and the latch is armed, whatever was picked above.
            // In SELECTION_MODE no branch below matches, so nothing is created.
            if (Mouse.GetState().LeftButton == ButtonState.Pressed && m_readyToSpawnEntity)
            {
                    // Cleared before the branches, so only the seed branches can re-arm it within
                    // this frame.
                    m_readyToSpawnEntity = false;

                    if (m_entityToCreate == EntityEditState.EntityToCreate.PIECE)
                    {
                        // The HEAD choice creates a Tower instead of a piece, and only if
                        // "OtherObjects" holds no Tower yet.
                        if (m_pieceToCreate == GameEntityFactory.PieceType.HEAD)
                        {
                            bool towerAlreadyCreated = false;
                            List<Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
                            foreach (Entity e in ents)
                            {
                                if (e is Tower)
                                {
                                    towerAlreadyCreated = true;
                                    break;
                                }
                            }
                            if (towerAlreadyCreated == false)
                            {
                                GameEntityFactory.Instance.createTower(pointerWorldPosition.X, pointerWorldPosition.Y);
                            }
                        }
                        else
                        {
                            // Every other piece type goes through createPiece with the chosen
                            // type.
                            GameEntityFactory.Instance.createPiece(pointerWorldPosition.X, pointerWorldPosition.Y,
                                                                   m_pieceToCreate);
                        }
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.STONE)
                    {
                        GameEntityFactory.Instance.createMoveableObject(pointerWorldPosition.X, pointerWorldPosition.Y, MoveableObject.ObjectType.STONE);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.BIG_STONE)
                    {
                        GameEntityFactory.Instance.createMoveableObject(pointerWorldPosition.X, pointerWorldPosition.Y, MoveableObject.ObjectType.LARGE_STONE);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.BOAT)
                    {
                        GameEntityFactory.Instance.createBoat(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.FLOWER_SEED)
                    {
                        GameEntityFactory.Instance.createSeed(pointerWorldPosition.X, pointerWorldPosition.Y, Seed.SeedType.FLOWER);
                        // Re-arming here lets a held button drop one flower seed per frame,
                        // painting seeds along the pointer's path.
                        m_readyToSpawnEntity = true;
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.GRASS_SEED)
                    {
                        GameEntityFactory.Instance.createSeed(pointerWorldPosition.X, pointerWorldPosition.Y, Seed.SeedType.GRASS);
                        m_readyToSpawnEntity = true;
                    }
                   
                    if (m_entityToCreate == EntityEditState.EntityToCreate.SPIKY_GRASS_SEED)
                    {
                        GameEntityFactory.Instance.createSeed(pointerWorldPosition.X, pointerWorldPosition.Y, Seed.SeedType.SPIKY_GRASS);
                        m_readyToSpawnEntity = true;
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.SMOKE_HOLE)
                    {
                        // Created through createSeed, but without re-arming, so one smoke hole is
                        // made per click.
                        GameEntityFactory.Instance.createSeed(pointerWorldPosition.X, pointerWorldPosition.Y, Seed.SeedType.SMOKE_HOLE);
                    }

                    // The five berry-type choices each map straight onto a Fruit.FruitType.
                    if (m_entityToCreate == EntityEditState.EntityToCreate.BLUEBERRY)
                    {
                        GameEntityFactory.Instance.createFruit(pointerWorldPosition.X, pointerWorldPosition.Y, Fruit.FruitType.BLUEBERRY);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.LINGON)
                    {
                        GameEntityFactory.Instance.createFruit(pointerWorldPosition.X, pointerWorldPosition.Y, Fruit.FruitType.LINGON);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.CLOUDBERRY)
                    {
                        GameEntityFactory.Instance.createFruit(pointerWorldPosition.X, pointerWorldPosition.Y, Fruit.FruitType.CLOUDBERRY);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.STARBERRY)
                    {
                        GameEntityFactory.Instance.createFruit(pointerWorldPosition.X, pointerWorldPosition.Y, Fruit.FruitType.STARBERRY);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.ONION)
                    {
                        GameEntityFactory.Instance.createFruit(pointerWorldPosition.X, pointerWorldPosition.Y, Fruit.FruitType.ONION);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.LOG)
                    {
                        GameEntityFactory.Instance.createMoveableObject(pointerWorldPosition.X, pointerWorldPosition.Y, MoveableObject.ObjectType.LOG);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.PLAYER)
                    {
                        // Every Player in "OtherObjects" is asked to delete itself before the new
                        // one is created.
                        List<Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
                        foreach (Entity e in ents)
                        {
                            if (e is Player)
                            {
                                e.deleteMe();
                            }
                        }
                        Player newPlayer = GameEntityFactory.Instance.createPlayer(pointerWorldPosition.X, pointerWorldPosition.Y);
                        // The camera follows the new player, and its center point is reset.
                        View.Instance.Target = newPlayer;
                        View.Instance.resetCenterPoint();
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.FILUR)
                    {
                        GameEntityFactory.Instance.createFilur(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.ELK)
                    {
                        GameEntityFactory.Instance.createElk(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.SNAIL)
                    {
                        GameEntityFactory.Instance.createSnail(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.BIRD)
                    {
                        GameEntityFactory.Instance.createBird(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.DEVO)
                    {
                        GameEntityFactory.Instance.createDevo(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.MOON)
                    {
                        // Moon, MoonSign, Door and FinalDoor use the same replace pattern:
                        // existing instances in "OtherObjects" are deleted before one new instance
                        // is created.
                        List<Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
                        foreach (Entity e in ents)
                        {
                            if (e is Moon)
                            {
                                e.deleteMe();
                            }
                        }
                        GameEntityFactory.Instance.createMoon(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.MOON_SIGN)
                    {
                        List<Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
                        foreach (Entity e in ents)
                        {
                            if (e is MoonSign)
                            {
                                e.deleteMe();
                            }
                        }
                        GameEntityFactory.Instance.createMoonSign(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.DOOR)
                    {
                        List<Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
                        foreach (Entity e in ents)
                        {
                            if (e is Door)
                            {
                                e.deleteMe();
                            }
                        }
                        GameEntityFactory.Instance.createDoor(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.FINAL_DOOR)
                    {
                        List<Entity> ents = World.Instance.getEnts("OtherObjects").getEnts();
                        foreach (Entity e in ents)
                        {
                            if (e is FinalDoor)
                            {
                                e.deleteMe();
                            }
                        }
                        GameEntityFactory.Instance.createFinalDoor(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.CLOUD)
                    {
                        // The third argument is a random int from 0 to 3, because Random.Next
                        // excludes its upper bound.
                        Cloud cloud = GameEntityFactory.Instance.createCloud(pointerWorldPosition.X, pointerWorldPosition.Y, Helper.random.Next(0, 4));
                        if (Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                        {
                            // Holding LeftControl while clicking places a cloud whose Moving flag
                            // is false.
                            cloud.Moving = false;
                        }

                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.WATER_TAP)
                    {
                        GameEntityFactory.Instance.createWaterTap(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.HELP_SIGN)
                    {
                        // The index is always inside the list, because the scroll handling clamps
                        // it to 0..Count-1.
                        GameEntityFactory.Instance.createHelpSign(pointerWorldPosition.X, pointerWorldPosition.Y, m_helpTexts[m_helpTextNrToCreate]);
                    }
                    if (m_entityToCreate == EntityEditState.EntityToCreate.SAFE_ZONE)
                    {
                        GameEntityFactory.Instance.createGroundSafeZone(pointerWorldPosition.X, pointerWorldPosition.Y);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.FILUR_SPAWNER)
                    {
                        // Each spawner choice maps onto the CreatureSpawner.CreatureType of the
                        // same name.
                        GameEntityFactory.Instance.createCreatureSpawner(pointerWorldPosition.X, pointerWorldPosition.Y, CreatureSpawner.CreatureType.FILUR);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.BIRD_SPAWNER)
                    {
                        GameEntityFactory.Instance.createCreatureSpawner(pointerWorldPosition.X, pointerWorldPosition.Y, CreatureSpawner.CreatureType.BIRD);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.SNAIL_SPAWNER)
                    {
                        GameEntityFactory.Instance.createCreatureSpawner(pointerWorldPosition.X, pointerWorldPosition.Y, CreatureSpawner.CreatureType.SNAIL);
                    }

                    if (m_entityToCreate == EntityEditState.EntityToCreate.ELK_SPAWNER)
                    {
                        GameEntityFactory.Instance.createCreatureSpawner(pointerWorldPosition.X, pointerWorldPosition.Y, CreatureSpawner.CreatureType.ELK);
                    }
            }


            if (Mouse.GetState().LeftButton == ButtonState.Released)
            {
                // Re-arms spawning, so the next press can place another entity.
                m_readyToSpawnEntity = true;
            }
            #region special functions
            // Delete all the clouds
            KeyboardState keyboardState = Keyboard.GetState();
            // Ctrl+Backspace removes every Cloud through the world. The removal repeats on each
            // frame the keys stay down.
            if (keyboardState.IsKeyDown(Keys.Back))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                {
                    World.Instance.destroyAllOfType(typeof(Cloud));
                }
            }

            if (keyboardState.IsKeyDown(Keys.C))
            {
                if (Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                {

                    List<GroundNode> nodes = World.Instance.getGroundNodes();
                    foreach (GroundNode node in nodes)
                    {
                        // Ctrl+C deletes ground nodes whose X lies outside -4000..6000. The bounds
                        // are strict: X = 6000 is kept and X = 6001 is deleted.
                        if (node.X < -4000 || node.X > 6000)
                        {
                            node.deleteMe();
                        }
                    }
                }
            }

            #endregion

            // SAVE GAME
            if (keyboardState.IsKeyDown(Keys.F5) && m_saveKeyPressed == false)
            {
                // F5 to F8 save to slots save1 to save4.
                SaveManager.save("Content/save1.xml");
                m_saveKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F6) && m_saveKeyPressed == false)
            {
                SaveManager.save("Content/save2.xml");
                m_saveKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F7) && m_saveKeyPressed == false)
            {
                SaveManager.save("Content/save3.xml");
                m_saveKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F8) && m_saveKeyPressed == false)
            {
                SaveManager.save("Content/save4.xml");
                m_saveKeyPressed = true;
            }
            // The shared latch clears only when all four save keys are up.
            if (keyboardState.IsKeyUp(Keys.F5) && keyboardState.IsKeyUp(Keys.F6) && keyboardState.IsKeyUp(Keys.F7) && keyboardState.IsKeyUp(Keys.F8))
            {
                m_saveKeyPressed = false;
            }

            // LOAD GAME
            if (keyboardState.IsKeyDown(Keys.F9) && m_loadKeyPressed == false)
            {
                // F9 to F12 load the same four slots that F5 to F8 write.
                SaveManager.load("Content/save1.xml");
                m_loadKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F10) && m_loadKeyPressed == false)
            {
                SaveManager.load("Content/save2.xml");
                m_loadKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F11) && m_loadKeyPressed == false)
            {
                SaveManager.load("Content/save3.xml");
                m_loadKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F12) && m_loadKeyPressed == false)
            {
                SaveManager.load("Content/save4.xml");
                m_loadKeyPressed = true;
            }
            // As with saving, the load latch clears only when all four keys are released.
            if (keyboardState.IsKeyUp(Keys.F9) && keyboardState.IsKeyUp(Keys.F10) && keyboardState.IsKeyUp(Keys.F11) && keyboardState.IsKeyUp(Keys.F12))
            {
                m_loadKeyPressed = false;
            }

            if (keyboardState.IsKeyDown(Keys.PageUp))
            {
                // PageUp subtracts 1000·dt from Sea.Level each frame it is held, for example 16
                // units at dt = 0.016. The water physics is refreshed straight away.
                Sea.Instance.Level -= 1000 * dt;
                World.Instance.changeWaterLevelPhysics();
            }
            if (keyboardState.IsKeyDown(Keys.PageDown))
            {
                // PageDown adds the same amount to Sea.Level.
                Sea.Instance.Level += 1000 * dt;
                World.Instance.changeWaterLevelPhysics();
            }

            if (keyboardState.IsKeyDown(Keys.F1))
            {
                // F1 and F2 set ChangeToThisState to the full type name of the state to switch to.
                this.ChangeToThisState = "TheGame.Code.States.PlayState";
            }
            if (keyboardState.IsKeyDown(Keys.F2))
            {
                this.ChangeToThisState = "TheGame.Code.States.GroundEditState";
            }
            if (keyboardState.IsKeyDown(Keys.R))
            {
                // Not latched: World.reset runs on every frame R is held.
                World.Instance.reset();
            }
            if (keyboardState.IsKeyDown(Keys.P) && m_pPressed == false)
            {
                // Toggled once per press, guarded by m_pPressed.
                World.Instance.Paused = !World.Instance.Paused;
                m_pPressed = true;
            }
            if (keyboardState.IsKeyUp(Keys.P))
            {
                m_pPressed = false;
            }
            #region view
            // Camera speed is 1000 units per unit of dt, tripled by LeftControl. At dt = 0.016 the
            // camera moves 16 units per frame, or 48 with Control held.
            float viewSpeed = 1000;
            if (keyboardState.IsKeyDown(Keys.LeftControl))
            {
                viewSpeed *= 3;
            }
            if (keyboardState.IsKeyDown(Keys.W))
            {
                // W and S move along y (negative and positive), A and D along x.
                View.Instance.move(0, -viewSpeed * dt);
            }
            if (keyboardState.IsKeyDown(Keys.S))
            {
                View.Instance.move(0, viewSpeed * dt);
            }
            if (keyboardState.IsKeyDown(Keys.A))
            {
                View.Instance.move(-viewSpeed * dt, 0);
            }
            if (keyboardState.IsKeyDown(Keys.D))
            {
                View.Instance.move(viewSpeed * dt, 0);
            }

            if (keyboardState.IsKeyDown(Keys.Home))
            {
                // Home jumps the camera to the world's center point.
                View.Instance.setPosition(World.Instance.CenterOfTheWorld.X, World.Instance.CenterOfTheWorld.Y);
            }

            if (keyboardState.IsKeyDown(Keys.End))
            {
                // dt is scaled after the sea and camera have used it, so the 20× speed-up applies
                // only to the world, wind and help updates below.
                dt *= 20;
            }
            #endregion

            // Runs every frame after all edits. Whether it advances while paused is up to the
            // world.
            World.Instance.update(dt);
            Wind.Instance.update(dt);
            HelpManager.Instance.update(dt);
        }

        public override void render(float dt)
        {
            // The world is drawn first, then the sea, then the help manager.
            World.Instance.render(dt, false);
            Sea.Instance.render(dt);
            HelpManager.Instance.render(dt);
        }

        /// <summary>
        /// Must run before the first left click in update, because picking iterates this engine's
        /// bodies.
        /// </summary>
        public void setPhysics(PhysicsEngine physicsEngine)
        {
            m_physicsEngine = physicsEngine;
        }
    }
}
