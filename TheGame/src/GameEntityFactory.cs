/*
 * Each kind of game object is assembled by one create method. That method makes the entity or
 * takes it from a pool, gives it a body through createBody where it has one (mostly via
 * createTexturedBody, which sizes the body from a texture), and attaches a renderable. For AI
 * creatures it adds the shared movements from setupCreature. It then sets the position and hands
 * the entity to a named World list. The three setters must run before any create call, because
 * createBody adds to the stored physics engine and every renderable loads from the stored content
 * manager. Filur, Bird, Snail, Elk, Fruit, MoveableObject, Flower and Grass come from
 * GenericObjectPool; every other kind is made with new on each call.
 */
using AdvanceMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using Physics2DDotNet.Ignorers;
using Physics2DDotNet.Shapes;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// Singleton that builds every entity of the game: its physics body (tagged with the entity,
    /// reporting collisions to it), its renderable, its sound bank, a creature's movements and its
    /// place in the World's entity lists. Entities are only queued to the World, so they are found
    /// there from the next World.update on. Pooled types return null when their pool is full.
    /// </summary>
    public class GameEntityFactory
    {
        /// <summary>
        /// Stored as an int in level files. HEAD is the tower itself.
        /// </summary>
        public enum PieceType
        {
            /// <summary>
            /// Each value's number is its index into s_pieceTextures, so HEAD (0) draws "Tower" and
            /// BASE (13) draws "Base"; inserting a value shifts the numbers and textures of all
            /// later ones.
            /// </summary>
            HEAD,
            FRAME,
            HAT,
            DICE,
            BOOK,
            KLOSS,
            SALTER,
            PENCIL,
            BOX,
            FLASK,
            FLASHLIGHT,
            CIRKUS,
            CHEESE,
            BASE
        }

        /// <summary>
        /// Chooses the texture in createAnimationObject: PLOPP uses "SmallPlopp", any other value
        /// "FallingSand".
        /// </summary>
        public enum AnimationObjectType
        {
            PLOPP,
            FALLING_SAND
        }

        #region private variables
        /// <summary>
        /// Set on the first read of Instance; nothing in this class replaces it afterwards.
        /// </summary>
        private static GameEntityFactory m_instance;
        /// <summary>
        /// Indexed by (int)PieceType, so it needs one name per enum value in the same order; both
        /// have 14.
        /// </summary>
        private static readonly string[] s_pieceTextures = { "Tower", "Frame", "Hat", "Dice", "Book", "Kloss", "Salter", "Pencil", "Box", "Flask", "Flashlight", "Cirkus", "Cheese", "Base" };
        /// <summary>
        /// Indexed by (int)Fruit.FruitType in createFruit, so these five names must follow that
        /// enum's order.
        /// </summary>
        private static readonly string[] s_fruitTextures = { "Blueberry", "Lingon", "Cloudberry", "Starberry", "Onion" };
        /// <summary>
        /// Indexed by (int)MoveableObject.ObjectType in createMoveableObject, three names in that
        /// enum's order.
        /// </summary>
        private static readonly string[] s_moveableObjectTextures = { "Stone", "BigStone", "Log" };

        /// <summary>
        /// Null until setGraphicsDevices runs; every renderable made here receives this and the
        /// content manager.
        /// </summary>
        private SpriteBatch m_spriteBatch;
        private ContentManager m_contentManager;
        /// <summary>
        /// Null until setPhysicsEngine runs; createBody calls AddBody on it, so creating an entity
        /// with a body before then throws a NullReferenceException.
        /// </summary>
        private PhysicsEngine m_physicsEngine;
        /// <summary>
        /// Handed to the player, creatures, pieces and the tower; null until setSoundBank runs.
        /// </summary>
        private SoundBank m_soundBank;
        #endregion

        #region constructors and class functions
        // singleton
        private GameEntityFactory()
        { }

        public static GameEntityFactory Instance
        {
            // singleton accessor
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GameEntityFactory();
                }

                return m_instance;
            }
        }
        #endregion

        #region public functions
        public void setPhysicsEngine(PhysicsEngine physicsEngine)
        {
            m_physicsEngine = physicsEngine;
        }

        public void setSoundBank(SoundBank soundBank)
        {
            m_soundBank = soundBank;
        }

        public void setGraphicsDevices(SpriteBatch spriteBatch, ContentManager contentManager)
        {
            m_spriteBatch = spriteBatch;
            m_contentManager = contentManager;
        }

        public Player createPlayer(float x, float y)
        {
            Player player = new Player();
            // The body is 40 wide and runs from 70 above the position down to it (bottom 0), so
            // the position sits at the feet. It has mass 20, infinite inertia so it never turns,
            // and friction 0.
            createBody(player, 40, -70, 0, 20, float.PositiveInfinity, 0, CollisionGroups.s_entity_noIgnorer);
            PlayerRenderable renderable = new PlayerRenderable(player);
            renderable.setGraphicsDevices(m_spriteBatch, m_contentManager);
            renderable.setAll(20f, "PlayerWalk", new Vector2(75f, 130f), 150, true);
            renderable.setLiftArmTexture();
            player.setRenderable(renderable);
            player.setSoundBank(m_soundBank);
            // The third argument is 700 times the player's mass of 20, that is 14000, where
            // setupCreature uses 600 times the mass.
            player.addMovement(new WalkingOnGround(player, 4000, 500, 700 * 20));
            player.addMovement(new Falling(player, 4000));
            player.addMovement(new Jumping(player, 4000));
            // The player's seven movements differ from setupCreature's list: Fly comes before
            // Thrown, and Plopp and TeleportHomeWhenFlooded follow.
            player.addMovement(new Fly(player));
            player.addMovement(new Thrown(player));
            player.addMovement(new Plopp(player));
            player.addMovement(new TeleportHomeWhenFlooded(player));
            // One unit below the feet, since the body's bottom is at 0; setupCreature derives its
            // point as bottom + 1 in the same way.
            player.setGroundDownPoint(new Vector2D(0, 1));
            player.setPosition(x, y);
            // Queued into "OtherObjects", the list PlayState scans to find the player.
            World.Instance.addEntity(player, "OtherObjects");
            return player;
        }

        public Filur createFilur(float x, float y)
        {
            // A null here means the pool gave nothing; the caller then gets null and nothing is
            // added to the World.
            Filur filur = GenericObjectPool<Filur>.Instance.createNewObject();
            if (filur == null)
            {
                return null;
            }
            // The body is 30 wide and 50 tall above the feet, with mass 15, so WalkingOnGround's
            // third argument becomes 600 × 15 = 9000.
            Animation animation = setupCreature(filur, 30, -50, 0, 15, 2000, x, y);
            animation.setAll(40f, "PartyHatWalk", new Vector2(25f, 57f), 40, true);
            World.Instance.addEntity(filur, "Creatures");
            return filur;
        }

        public Bird createBird(float x, float y)
        {
            Bird bird = GenericObjectPool<Bird>.Instance.createNewObject();
            if (bird == null)
            {
                return null;
            }
            Animation animation = setupCreature(bird, 80, -90, 0, 50, 3000, x, y);
            animation.setAll(8, "BirdWalk", new Vector2(100, 113), 200, true, 175);
            // Added after the four movements from setupCreature, so BirdFlying is the fifth, at
            // index 4.
            bird.addMovement(new BirdFlying(bird));
            World.Instance.addEntity(bird, "Creatures");
            return bird;
        }

        public Snail createSnail(float x, float y)
        {
            Snail snail = GenericObjectPool<Snail>.Instance.createNewObject();
            if (snail == null)
            {
                return null;
            }
            // The body is 80 wide and only 30 tall, with mass 20 and a walking speed of 600,
            // against 2000 to 3000 for the other creatures.
            Animation animation = setupCreature(snail, 80, -30, 0, 20, 600, x, y);
            animation.setAll(10, "SnailSlide", new Vector2(68, 34), 120, true);
            World.Instance.addEntity(snail, "Creatures");
            return snail;
        }

        public Elk createElk(float x, float y)
        {
            Elk elk = GenericObjectPool<Elk>.Instance.createNewObject();
            if (elk == null)
            {
                return null;
            }
            // The body is 120 wide and 150 tall, with mass 150, so WalkingOnGround gets 600 × 150
            // = 90000.
            Animation animation = setupCreature(elk, 120, -150, 0, 150, 3000, x, y);
            animation.setAll(15, "ElkWalk", new Vector2(100, 155), 200, true, 218);
            World.Instance.addEntity(elk, "Creatures");
            return elk;
        }

        public Devo createDevo(float x, float y)
        {
            // The Devo is not taken from a pool, unlike the other AI creatures, so this method has
            // no null return.
            Devo devo = new Devo();
            // The Devo art is anchored at its middle, so its body reaches 110 below the anchor.
            Animation animation = setupCreature(devo, 300, -110, 110, 500, 2000, x, y);
            animation.setAll(20, "DevoWalk", new Vector2(200, 120), 400, true, 239);
            World.Instance.addEntity(devo, "Creatures");
            return devo;
        }

        public Seed createSeed(float x, float y, Seed.SeedType seedType)
        {
            Seed seed = new Seed();
            seed.TheSeedType = seedType;
            // Seeds weigh 0.01 per square unit of texture and use the entity ignorer, the same one
            // doors get.
            createTexturedBody(seed, "Seed", 0.01f, 0.5f, CollisionGroups.s_entity_entityIgnorer);
            seed.setPosition(x, y);
            World.Instance.addEntity(seed, "OtherObjects");
            return seed;
        }

        public Fruit createFruit(float x, float y, Fruit.FruitType fruitType)
        {
            Fruit fruit = GenericObjectPool<Fruit>.Instance.createNewObject();
            if (fruit == null)
            {
                return null;
            }
            // The type, a food value of 40 and the GROW phase are set on every call, before the
            // body is built from the type's texture.
            fruit.TheFruitType = fruitType;
            fruit.FoodValue = 40;
            fruit.TheFruitPhase = Fruit.FruitPhase.GROW;
            // A type number outside the five entries of s_fruitTextures throws
            // IndexOutOfRangeException here, before anything is added to the World.
            createTexturedBody(fruit, s_fruitTextures[(int)fruitType], 0.01f, 0.5f, CollisionGroups.s_entity_noIgnorer);
            fruit.setPosition(x, y);
            World.Instance.addEntity(fruit, "Fruits");
            return fruit;
        }

        public Cloud createCloud(float x, float y, int type)
        {
            Cloud cloud = new Cloud();
            cloud.CloudType = type;
            // Only a renderable, no body: the texture name is "Cloud" followed by the type number,
            // so type 3 loads "Cloud3".
            createRenderable(cloud, "Cloud" + type);
            cloud.setPosition(x, y);
            World.Instance.addEntity(cloud, "Clouds");
            return cloud;
        }

        public MoveableObject createMoveableObject(float x, float y, MoveableObject.ObjectType objectType)
        {
            MoveableObject moveableObject = GenericObjectPool<MoveableObject>.Instance.createNewObject();
            if (moveableObject == null)
            {
                return null;
            }
            moveableObject.TheObjectType = objectType;
            // Marked liftable, as pieces and every creature from setupCreature are.
            moveableObject.Liftabe = true;
            createTexturedBody(moveableObject, s_moveableObjectTextures[(int)objectType], 0.01f, 0.5f, CollisionGroups.s_entity_noIgnorer);
            moveableObject.setPosition(x, y);
            World.Instance.addEntity(moveableObject, "OtherObjects");
            return moveableObject;
        }

        public Boat createBoat(float x, float y)
        {
            Boat boat = new Boat();
            // Lighter than the water's density of 0.005, so it floats.
            createTexturedBody(boat, "Boat", 0.002f, 0.5f, CollisionGroups.s_entity_noIgnorer);
            boat.setPosition(x, y);
            World.Instance.addEntity(boat, "OtherObjects");
            return boat;
        }

        /// <summary>
        /// This gets no body and no renderable. PlayState finds signs by searching "Signs" for the
        /// HelpSign nearest the player.
        /// </summary>
        public HelpSign createHelpSign(float x, float y, string helpImageName)
        {
            HelpSign helpSign = new HelpSign();
            helpSign.TheHelpImage = helpImageName;
            helpSign.setPosition(x, y);
            World.Instance.addEntity(helpSign, "Signs");
            return helpSign;
        }

        /// <summary>
        /// Safe zones go into "Plants", where GroundNode and the entity editor look for them.
        /// </summary>
        public GroundSafeZone createGroundSafeZone(float x, float y)
        {
            GroundSafeZone groundSafeZone = new GroundSafeZone();
            groundSafeZone.setPosition(x, y);
            World.Instance.addEntity(groundSafeZone, "Plants");
            return groundSafeZone;
        }

        /// <summary>
        /// setNr gets a value from 0 to 9, because Random.Next excludes its upper bound.
        /// </summary>
        public Flower createSimpleFlower(GroundLine groundLine, float positionAtLine)
        {
            Flower flower = GenericObjectPool<Flower>.Instance.createNewObject();
            if (flower == null)
            {
                return null;
            }
            // The renderable receives its devices and is attached before setup runs;
            // FlowerRenderable loads a texture as soon as its TextureName is set.
            createFlowerRenderable(flower);
            flower.setup(groundLine, positionAtLine, Plant.ColorTheme.FOREST);
            flower.setNr(Helper.random.Next(0, 10));
            World.Instance.addEntity(flower, "Plants");
            return flower;
        }

        /// <summary>
        /// The steps match createSimpleFlower, with the grass type passed on to setup.
        /// </summary>
        public Grass createGrass(GroundLine groundLine, float positionAtLine, Grass.GrassType grassType)
        {
            Grass grass = GenericObjectPool<Grass>.Instance.createNewObject();
            if (grass == null)
            {
                return null;
            }
            createFlowerRenderable(grass);
            grass.setup(groundLine, positionAtLine, Plant.ColorTheme.FOREST, grassType);
            grass.setNr(Helper.random.Next(0, 10));
            World.Instance.addEntity(grass, "Plants");
            return grass;
        }

        /// <summary>
        /// Trees are not pooled and always get number 0; the fruit type is set before setup. Every
        /// plant made here uses the FOREST colour theme.
        /// </summary>
        public Tree createTree(GroundLine groundLine, float positionAtLine, Fruit.FruitType treeType)
        {
            Tree tree = new Tree();
            tree.TheFruitType = treeType;
            createFlowerRenderable(tree);
            tree.setup(groundLine, positionAtLine, Plant.ColorTheme.FOREST);
            tree.setNr(0);
            World.Instance.addEntity(tree, "Plants");
            return tree;
        }

        public WaterTap createWaterTap(float x, float y)
        {
            WaterTap waterTap = new WaterTap();
            WaterTapRenderable renderable = new WaterTapRenderable(waterTap);
            renderable.setGraphicsDevices(m_spriteBatch, m_contentManager);
            renderable.setAll(10, "FlowingWaterFx", new Vector2(0, 0), 200, true);
            // setTextures is called only after the devices are set and setAll has run.
            renderable.setTextures();
            waterTap.setRenderable(renderable);
            waterTap.setPosition(x, y);
            World.Instance.addEntity(waterTap, "OtherObjects");
            return waterTap;
        }

        public Piece createPiece(float x, float y, PieceType pieceType)
        {
            Piece piece = new Piece(pieceType);
            piece.Liftabe = true;
            // The texture comes from s_pieceTextures by piece type, and the body weighs 0.01 per
            // square unit of that texture.
            createTexturedBody(piece, s_pieceTextures[(int)pieceType], 0.01f, 0.5f, CollisionGroups.s_entity_noIgnorer);
            piece.setSoundBank(m_soundBank);
            piece.setPosition(x, y);
            World.Instance.addEntity(piece, "Pieces");
            return piece;
        }

        /// <summary>
        /// The tower's body has infinite mass, so it stands still; its top starts at the top edge
        /// of its art.
        /// </summary>
        public Tower createTower(float x, float y)
        {
            Tower tower = new Tower();
            Texture2D texture = createTexturedBody(tower, "Tower", float.PositiveInfinity, 0.5f, CollisionGroups.s_entity_noIgnorer);
            tower.setSoundBank(m_soundBank);
            tower.setPosition(x, y);
            // Texture.Height is an int, so the half is rounded down: a texture 301 tall at y =
            // 1000 puts the top at 850.
            tower.setTop(x, y - texture.Height / 2);
            World.Instance.addEntity(tower, "OtherObjects");
            return tower;
        }

        /// <summary>
        /// Doors stand still and let entities pass through them.
        /// </summary>
        public Door createDoor(float x, float y)
        {
            Door door = new Door();
            createTexturedBody(door, "Door", float.PositiveInfinity, 0.5f, CollisionGroups.s_entity_entityIgnorer);
            door.setPosition(x, y);
            World.Instance.addEntity(door, "OtherObjects");
            return door;
        }

        public FinalDoor createFinalDoor(float x, float y)
        {
            FinalDoor finalDoor = new FinalDoor();
            // The body and "Door" texture are the same as in createDoor; only the type differs,
            // and PlayState checks for FinalDoor before Door to choose the secret ending.
            createTexturedBody(finalDoor, "Door", float.PositiveInfinity, 0.5f, CollisionGroups.s_entity_entityIgnorer);
            finalDoor.setPosition(x, y);
            World.Instance.addEntity(finalDoor, "OtherObjects");
            return finalDoor;
        }

        /// <summary>
        /// Moon and MoonSign get only a renderable centred on their position, no body.
        /// </summary>
        public Moon createMoon(float x, float y)
        {
            Moon moon = new Moon();
            createRenderable(moon, "Moon");
            moon.setPosition(x, y);
            World.Instance.addEntity(moon, "OtherObjects");
            return moon;
        }

        public MoonSign createMoonSign(float x, float y)
        {
            MoonSign moonSign = new MoonSign();
            createRenderable(moonSign, "MoonSign");
            moonSign.setPosition(x, y);
            World.Instance.addEntity(moonSign, "OtherObjects");
            return moonSign;
        }

        /// <summary>
        /// Only the type and position are set; no body or renderable.
        /// </summary>
        public CreatureSpawner createCreatureSpawner(float x, float y, CreatureSpawner.CreatureType creatureType)
        {
            CreatureSpawner creatureSpawner = new CreatureSpawner();
            creatureSpawner.TheCreatureType = creatureType;
            creatureSpawner.setPosition(x, y);
            World.Instance.addEntity(creatureSpawner, "OtherObjects");
            return creatureSpawner;
        }

        public AnimationObject createAnimationObject(AnimationObjectType animationObjectType, float x, float y)
        {
            AnimationObject animationObject = new AnimationObject();
            Animation animation = new Animation(animationObject);
            animation.setGraphicsDevices(m_spriteBatch, m_contentManager);
            if (animationObjectType == AnimationObjectType.PLOPP)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else
            {
                animation.setAll(15, "FallingSand", new Vector2(10, 10), 20, false);
            }
            animationObject.setRenderable(animation);
            // The lifetime is the frame count divided by 15, the same 15 given to setAll above.
            // For example, 12 frames last 0.8 seconds, after which AnimationObject deletes itself.
            animationObject.TimeLeft = animation.nrOfFrames() / 15f;
            animationObject.setPosition(x, y);
            World.Instance.addEntity(animationObject, "OtherObjects");
            return animationObject;
        }
        #endregion

        #region private functions
        /// <summary>
        /// A box body from top to bottom (body space, +Y down), width wide around the body's X.
        /// Infinite inertia keeps it from turning, infinite mass keeps it still.
        /// </summary>
        private Body createBody(Entity entity, float width, float top, float bottom, float mass, float inertia, float friction, AdvGroupIgnorer ignorer)
        {
            // With width 40, top -70 and bottom 0, as for the player, the corners are (-20,-70),
            // (20,-70), (20,0) and (-20,0).
            Vector2D[] vertices = new Vector2D[] {
                new Vector2D(-width / 2, top),
                new Vector2D(width / 2, top),
                new Vector2D(width / 2, bottom),
                new Vector2D(-width / 2, bottom)
            };
            Body body = new Body(new PhysicsState(), new PolygonShape(vertices, 1), new MassInfo(mass, inertia), new Coefficients(0, friction), new Lifespan());
            // The tag leads from a body back to its entity, and Collided reports each collision to
            // that entity's bodyCollided.
            body.Tag = entity;
            body.Collided += entity.bodyCollided;
            body.CollisionIgnorer = ignorer;
            // The body joins the engine before the entity is given it through setPhysics.
            m_physicsEngine.AddBody(body);
            entity.setPhysics(m_physicsEngine, body);
            return body;
        }

        /// <summary>
        /// A renderable with the named texture and a body of the texture's size around its middle,
        /// weighing density times its area.
        /// </summary>
        private Texture2D createTexturedBody(Entity entity, string textureName, float density, float friction, AdvGroupIgnorer ignorer)
        {
            Texture2D texture = createRenderable(entity, textureName);
            float width = texture.Width;
            float height = texture.Height;
            // Mass is area times density: a 100 by 40 texture at 0.01 weighs 40. With infinite
            // density, as for the tower and doors, the mass is infinite.
            float mass = width * height * density;
            // Inertia uses the solid-rectangle formula m(w² + h²)/12: 40 × (10000 + 1600) / 12 ≈
            // 38667. With infinite mass the inertia is infinite too.
            createBody(entity, width, -height / 2, height / 2, mass, mass * (width * width + height * height) / 12, friction, ignorer);
            return texture;
        }

        private Texture2D createRenderable(Entity entity, string textureName)
        {
            // Loaded here so the caller gets the texture size for the body and hotspot.
            Texture2D texture = m_contentManager.Load<Texture2D>(textureName);
            BasicRenderable renderable = new BasicRenderable(entity);
            renderable.setGraphicsDevices(m_spriteBatch, m_contentManager);
            // The hotspot is at the texture's centre, matching a body centred on the position.
            // Integer division drops the half, so a 75 by 51 texture gives (37, 25).
            renderable.setGraphicsContent(textureName, new Vector2(texture.Width / 2, texture.Height / 2));
            entity.setRenderable(renderable);
            return texture;
        }

        private void createFlowerRenderable(Plant plant)
        {
            // Only the devices are set here; no texture is chosen in this method.
            FlowerRenderable renderable = new FlowerRenderable(plant);
            renderable.setGraphicsDevices(m_spriteBatch, m_contentManager);
            plant.setRenderable(renderable);
        }

        /// <summary>
        /// Body, animation, sound bank and movements of an AI creature whose art is anchored at
        /// its feet (bottom 0) or below them. Creatures don't turn and have no friction; they
        /// steer themselves. The movements are added in a fixed order, since the current one is
        /// saved as an index.
        /// </summary>
        private Animation setupCreature(AiCreature creature, float width, float top, float bottom, float mass, float walkingSpeed, float x, float y)
        {
            createBody(creature, width, top, bottom, mass, float.PositiveInfinity, 0, CollisionGroups.s_entity_noIgnorer);
            Animation animation = new Animation(creature);
            animation.setGraphicsDevices(m_spriteBatch, m_contentManager);
            creature.setRenderable(animation);
            creature.setSoundBank(m_soundBank);
            // The third argument is 600 times the mass, for example 9000 for a filur of mass 15.
            creature.addMovement(new WalkingOnGround(creature, walkingSpeed, 500, 600 * mass));
            creature.addMovement(new Falling(creature, walkingSpeed));
            creature.addMovement(new Jumping(creature, walkingSpeed));
            creature.addMovement(new Thrown(creature));
            // One unit under the body's bottom: (0, 1) for creatures with bottom 0, and (0, 111)
            // for the Devo.
            creature.setGroundDownPoint(new Vector2D(0, bottom + 1));
            // Every creature built here can be lifted.
            creature.Liftabe = true;
            creature.setPosition(x, y);
            return animation;
        }
        #endregion
    }
}
