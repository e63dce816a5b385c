/*
 * Builds small levels in the entity editor state and drives the shared TestGame frame by frame to
 * check the game's entities. The tests cover a save and load round trip through the editor's keys,
 * seeds turning into plants, a piece sticking to the tower, a thrown filur landing, and a hungry
 * filur eating. Every test starts from level(), which resets the World, so the entities from one
 * test don't carry over to the next even though the game itself is shared.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;
using TheGame;
using Xunit;

namespace TheGameTests
{
    /// <summary>
    /// The entities GameEntityFactory builds, in the entity editor's world: saving and loading a
    /// level, seeds taking root, pieces sticking to the tower, thrown creatures, and a
    /// hungry creature going for fruit.
    /// </summary>
    public class EntityTests
    {
        private readonly TestGame m_game;

        public EntityTests()
        {
            // Each test class instance points the logger at a fresh temporary file before it
            // touches the game.
            Logger.Instance.setup(Path.GetTempFileName());
            m_game = TestGame.Instance;
        }

        /// <summary>An empty level in the entity editor with flat ground at y = 1000 from x = 1000 to 6000.</summary>
        private GroundLine level()
        {
            // The editor state is entered first because the test relies on F5 and F9 acting as
            // save and load there.
            m_game.goTo("TheGame.Code.States.EntityEditState", "");
            World.Instance.Paused = false;
            World.Instance.reset();
            World.Instance.setBorders(-20000, 14000, -8000, 23000);
            // The y axis grows downward, so a sea level of 5000 lies 4000 below the ground at 1000
            // and nothing on the ground is flooded.
            Sea.Instance.Level = 5000;
            GroundNode a = GroundFactory.Instance.createGroundNode(1000, 1000);
            GroundNode b = GroundFactory.Instance.createGroundNode(6000, 1000);
            // The line is returned so that plants can be placed on it.
            return GroundFactory.Instance.createGroundLine(a, b, GroundLine.LineType.NORMAL);
        }

        private static T one<T>() where T : Entity
        {
            // Single also asserts that exactly one entity of the type exists: none, or two,
            // throws.
            return World.Instance.getAllEnts().OfType<T>().Single();
        }

        private static string[] typeNames()
        {
            // The names are sorted and duplicates are kept, so two snapshots compare equal
            // whatever the order of the entity lists.
            return World.Instance.getAllEnts().Select(e => e.GetType().Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void TheEditorSavesALevelAndLoadsBackEveryEntityTypeWithItsFields()
        {
            GroundLine line = level();
            GameEntityFactory f = GameEntityFactory.Instance;
            // The top is moved to y 500, so the load can be shown to restore a changed top.
            f.createTower(1200, 800).setTop(1200, 500);
            f.createPlayer(1500, 900);
            f.createFilur(1700, 900);
            f.createBird(1900, 900);
            f.createSnail(2100, 900);
            f.createElk(2300, 900);
            f.createDevo(2700, 800);
            f.createSeed(3000, 200, Seed.SeedType.ONION_TREE);
            f.createFruit(3200, 200, Fruit.FruitType.LINGON);
            f.createCloud(3400, 200, 2).Moving = false;
            f.createMoveableObject(3600, 900, MoveableObject.ObjectType.LOG);
            f.createBoat(3900, 900);
            f.createHelpSign(4100, 900, "HelpFly");
            f.createGroundSafeZone(4200, 900);
            f.createSimpleFlower(line, 0.1f);
            f.createGrass(line, 0.2f, Grass.GrassType.SPIKY);
            f.createTree(line, 0.3f, Fruit.FruitType.CLOUDBERRY);
            f.createWaterTap(4300, 500);
            f.createPiece(4500, 900, GameEntityFactory.PieceType.DICE);
            f.createDoor(4700, 900);
            f.createFinalDoor(4900, 900);
            f.createMoon(5100, 300);
            f.createMoonSign(5300, 900);
            f.createCreatureSpawner(5500, 900, CreatureSpawner.CreatureType.SNAIL);
            // Paused, so the falling seed can't take root before the save however slow the frames.
            World.Instance.Paused = true;
            m_game.frames(2);
            string[] saved = typeNames();
            // Each of the 24 create calls above, the tower included, is expected to give exactly
            // one entity.
            Assert.Equal(24, saved.Length);

            // F5 saves. The world is then reset and one frame runs, so the empty check shows that
            // the later assertions can only pass on what F9 loads back.
            m_game.press(Keys.F5);
            World.Instance.reset();
            m_game.frames(1);
            Assert.Empty(World.Instance.getAllEnts());
            m_game.press(Keys.F9);

            // The same sorted names as before the save means each type came back as many times as
            // it was saved.
            Assert.Equal(saved, typeNames());
            Assert.Equal(500, Tower.Instance.getTopPoint().Y);
            Assert.Equal(Seed.SeedType.ONION_TREE, one<Seed>().TheSeedType);
            Assert.Equal(Fruit.FruitType.LINGON, one<Fruit>().TheFruitType);
            Assert.Equal(2, one<Cloud>().CloudType);
            Assert.False(one<Cloud>().Moving);
            Assert.Equal(3400, one<Cloud>().X);
            Assert.Equal(MoveableObject.ObjectType.LOG, one<MoveableObject>().TheObjectType);
            Assert.Equal("HelpFly", one<HelpSign>().TheHelpImage);
            Assert.Equal(Fruit.FruitType.CLOUDBERRY, one<Tree>().TheFruitType);
            Assert.Equal(CreatureSpawner.CreatureType.SNAIL, one<CreatureSpawner>().TheCreatureType);
            // After the load, Tower.Instance refers to the one loaded tower.
            Assert.Same(one<Tower>(), Tower.Instance);
        }

        [Fact]
        public void ASeedLandingOnAGroundLineBecomesThePlantOfItsType()
        {
            GroundLine line = level();
            // Each seed starts 100 above the ground at a different x, so each plant can be told
            // apart by its position.
            Seed flowerSeed = GameEntityFactory.Instance.createSeed(2000, 900, Seed.SeedType.FLOWER);
            Seed grassSeed = GameEntityFactory.Instance.createSeed(3000, 900, Seed.SeedType.SMOKE_HOLE);
            Seed treeSeed = GameEntityFactory.Instance.createSeed(4000, 900, Seed.SeedType.STARBERRY_TREE);

            // The wait ends when all three seeds are marked for deletion. One more frame lets the
            // world drop them before the lists are checked.
            Assert.True(m_game.runUntil(() => flowerSeed.DeleteMe && grassSeed.DeleteMe && treeSeed.DeleteMe, 120));
            m_game.frames(1);
            Assert.Empty(World.Instance.getAllEnts().OfType<Seed>());
            Flower flower = one<Flower>();
            Assert.InRange(flower.X, 1990, 2010);
            // The flower stands on the ground line: y 1000, compared to one decimal place.
            Assert.Equal(1000, flower.Y, 1);
            Assert.InRange(one<Grass>().X, 2990, 3010);
            Tree tree = one<Tree>();
            Assert.InRange(tree.X, 3990, 4010);
            // A STARBERRY_TREE seed grows a tree that bears STARBERRY fruit.
            Assert.Equal(Fruit.FruitType.STARBERRY, tree.TheFruitType);
        }

        [Fact]
        public void APieceThatTouchesTheTowerSticksAndRaisesTheTowerTop()
        {
            level();
            Tower tower = GameEntityFactory.Instance.createTower(2000, 700);
            // This is the top before the piece arrives. A smaller y is higher.
            float top = tower.getTopPoint().Y;
            // The piece is dropped from y 300, straight above the tower's x of 2000.
            Piece piece = GameEntityFactory.Instance.createPiece(2000, 300, GameEntityFactory.PieceType.BOOK);

            Assert.True(m_game.runUntil(() => piece.OnTower, 120));
            Assert.True(piece.IgnoreWhenSearchingForClosest);
            float pieceY = piece.TheBody.State.Position.Linear.Y;
            // The stuck piece rests above the old top.
            Assert.True(pieceY < top);
            // The tower's top moves to about 300 above the piece's y, with 5 to spare either way.
            Assert.InRange(tower.getTopPoint().Y, pieceY - 305, pieceY - 295);
            // Stuck, it no longer falls.
            m_game.frames(30);
            Assert.InRange(piece.TheBody.State.Position.Linear.Y, pieceY - 5, pieceY + 5);
        }

        [Fact]
        public void AThrownCreatureLandsAndWalksAgain()
        {
            level();
            // The filur is created at y 990, just above the ground at 1000.
            Filur filur = GameEntityFactory.Instance.createFilur(2000, 990);
            filur.TheAiState = AiCreature.AiState.IDLE;
            // The throw starts from the ground, once the filur has landed and walks.
            Assert.True(m_game.runUntil(() => filur.currentMovement() == "TheGame.WalkingOnGround" && filur.GroundDown, 60));

            float y = filur.TheBody.State.Position.Linear.Y;
            filur.setMovement("TheGame.Thrown");
            // Negative y is upward, so the throw goes up and to the right.
            filur.TheBody.State.Velocity.Linear = new AdvanceMath.Vector2D(300, -500);
            m_game.frames(1);
            Assert.Equal("TheGame.Thrown", filur.currentMovement());

            float highest = y;
            // On each check the condition also records the smallest y seen, which is the highest
            // point of the flight.
            Assert.True(m_game.runUntil(() => { highest = Math.Min(highest, filur.TheBody.State.Position.Linear.Y); return filur.currentMovement() == "TheGame.WalkingOnGround"; }, 240));
            // The filur rose more than 50 above where it stood.
            Assert.True(highest < y - 50);
            Assert.True(filur.GroundDown);
        }

        [Fact]
        public void AHungryCreatureGoesToTheNearestFruitAndEatingItFeedsIt()
        {
            level();
            Filur filur = GameEntityFactory.Instance.createFilur(3500, 990);
            filur.TheAiState = AiCreature.AiState.IDLE;
            // With no fruit about, it wanders.
            m_game.frames(60);
            // After 60 frames with no fruit, the AI has moved from IDLE to RANDOM.
            Assert.Equal(AiCreature.AiState.RANDOM, filur.TheAiState);
            // The far fruit lies beyond the 1500 a filur searches, and stays farther than the near one
            // however far the filur wanders first.
            Fruit near = GameEntityFactory.Instance.createFruit(filur.X - 200, 980, Fruit.FruitType.BLUEBERRY);
            Fruit far = GameEntityFactory.Instance.createFruit(filur.X + 1700, 980, Fruit.FruitType.ONION);
            filur.ChangeStateTimer = 0;

            float hunger = 0;
            // While the state isn't EAT the condition keeps copying the hunger. So when EAT
            // begins, hunger holds the value from the check just before eating.
            Assert.True(m_game.runUntil(() => { if (filur.TheAiState != AiCreature.AiState.EAT) hunger = filur.Hunger; return filur.TheAiState == AiCreature.AiState.EAT; }, 900));
            // Only the nearer blueberry is being eaten; the onion beyond the search range is left
            // alone.
            Assert.Equal(Fruit.FruitPhase.GETTING_EATEN, near.TheFruitPhase);
            Assert.NotEqual(Fruit.FruitPhase.GETTING_EATEN, far.TheFruitPhase);
            // Eating takes the blueberry's food value off the hunger.
            Assert.InRange(filur.Hunger, hunger - 41, hunger - 39);

            // The eaten fruit ends marked for deletion, while the far onion stays.
            Assert.True(m_game.runUntil(() => near.DeleteMe, 120));
            Assert.False(far.DeleteMe);
        }
    }
}
