/*
 * Starts new games through the start menu and plays them on the keyboard with the shared TestGame.
 * The tests cover walking and flight, carrying a stone, a starberry's timer, going home, help
 * signs, the water crank, pausing, doors, death and the editor keys. Keys are held over frames
 * with TestGame.hold or pressed once with press, and most checks read the movement names, entities
 * and current state straight afterwards. Private fields are read through reflection. As in the
 * levels, y grows downward, so a smaller y is higher.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;
using TheGame;
using TheGame.Code.States;
using Xunit;

namespace TheGameTests
{
    /// <summary>
    /// Play: the player on the keys in a new game's level, and the ways out of PlayState.
    /// </summary>
    public class PlayTests
    {
        private readonly TestGame m_game;

        public PlayTests()
        {
            // Program.Main closes the log when it returns; SaveManager.load writes to it.
            Logger.Instance.setup(Path.GetTempFileName());
            m_game = TestGame.Instance;
        }

        /// <summary>A new game, with the player standing on the ground.</summary>
        private Player newGame()
        {
            // Through the menu: the end screen's exit would hand StartLevelState a save-file name.
            m_game.goTo("TheGame.Code.States.StartMenuState", "");
            // StartLevelState gets an empty string rather than a save-file name. Two frames later,
            // PlayState must be current.
            m_game.goTo("TheGame.Code.States.StartLevelState", "");
            m_game.frames(2);
            Assert.IsType<PlayState>(m_game.Current);
            // The player is the single Player in the OtherObjects list.
            Player player = World.Instance.getEnts("OtherObjects").getEnts().OfType<Player>().Single();
            // Each test starts with the player landed and walking on the ground.
            Assert.True(m_game.runUntil(() => player.GroundDown && player.currentMovement() == "TheGame.WalkingOnGround", 300));
            return player;
        }

        private static Vector2 position(Entity entity)
        {
            // Uses the body's physics position, as a Vector2 for the distance and range checks.
            return new Vector2(entity.TheBody.State.Position.Linear.X, entity.TheBody.State.Position.Linear.Y);
        }

        [Fact]
        public void WalkingMovesThePlayerAlongTheGroundAndJumpLiftsItOffIntoFlight()
        {
            Player player = newGame();
            Vector2 start = position(player);
            // Right is held for 30 frames, then released.
            TestGame.hold(Keys.Right);
            m_game.frames(30);
            TestGame.hold();
            Assert.Equal("TheGame.WalkingOnGround", player.currentMovement());
            Assert.True(position(player).X > start.X + 50);
            // Walking on flat ground keeps y within 5 of where the player started.
            Assert.InRange(position(player).Y, start.Y - 5, start.Y + 5);

            m_game.press(Keys.Space);
            // Space on the ground starts a jump straight away.
            Assert.Equal("TheGame.Jumping", player.currentMovement());
            // The player must rise more than 40 within the wait.
            Assert.True(m_game.runUntil(() => position(player).Y < start.Y - 40, 30));
            // Jump again in the air.
            m_game.press(Keys.Space);
            Assert.Equal("TheGame.Fly", player.currentMovement());
        }

        [Fact]
        public void AStoneIsLiftedCarriedAndThrown()
        {
            Player player = newGame();
            m_game.press(Keys.Left);
            MoveableObject stone = GameEntityFactory.Instance.createMoveableObject(player.X - 60, player.Y - 40, MoveableObject.ObjectType.STONE);
            m_game.frames(20);

            // Enter next to the stone lifts it.
            m_game.press(Keys.Enter);
            Assert.Same(stone, player.CarriedObject);
            Assert.True(stone.Carried);
            m_game.frames(20);
            // While carried, the stone stays within 120 to the player's left and above the player.
            Assert.InRange(stone.X - player.X, -120, 0);
            Assert.True(stone.Y < player.Y);

            // Enter again throws the stone, and it then travels more than 300 to the left of the
            // player.
            m_game.press(Keys.Enter);
            Assert.Null(player.CarriedObject);
            Assert.False(stone.Carried);
            Assert.True(m_game.runUntil(() => stone.X < player.X - 300, 120));
        }

        [Fact]
        public void EatingAStarberryStartsTheBubbleTimerAndItRunsOut()
        {
            Player player = newGame();
            // The berry is placed 40 above the player's position.
            Fruit berry = GameEntityFactory.Instance.createFruit(player.X, player.Y - 40, Fruit.FruitType.STARBERRY);
            m_game.frames(2);

            // A is the Down key.
            m_game.press(Keys.Down);
            // The timer starts at InvisibleHatTime and may have run down by at most 1 since.
            Assert.InRange(player.StarberryEffectTimer, World.InvisibleHatTime - 1, World.InvisibleHatTime);
            Assert.True(m_game.runUntil(() => berry.DeleteMe, 120));
            // This runs InvisibleHatTime times 60 frames plus 10 more, so the timer has run out
            // and rests at zero.
            m_game.frames((int)(World.InvisibleHatTime * 60) + 10);
            Assert.Equal(0f, player.StarberryEffectTimer);
        }

        [Fact]
        public void HomeAndTheSeaBringThePlayerToTheTowerTop()
        {
            Player player = newGame();
            // Home starts the trip home straight away.
            m_game.press(Keys.Home);
            Assert.Equal("TheGame.TeleportHomeWhenFlooded", player.currentMovement());
            // Three seconds under way, then the plopp at the top (which rises as pieces stick).
            Assert.True(m_game.runUntil(() => player.currentMovement() != "TheGame.TeleportHomeWhenFlooded", 300));
            Vector2 top = Tower.Instance.getTopPoint();
            // The player arrives within 50 across and within 100 up or down of the tower's top
            // point.
            Assert.InRange(position(player).X, top.X - 50, top.X + 50);
            Assert.InRange(position(player).Y, top.Y - 100, top.Y + 100);

            // The landing movement is waited out before the lift is tried.
            Assert.True(m_game.runUntil(() => player.currentMovement() != "TheGame.Plopp", 120));
            // The tower's base, a piece the level loads on the tower, is within reach: it can't be lifted.
            m_game.press(Keys.Enter);
            Assert.Null(player.CarriedObject);
            // The player is put 300 below the sea surface, under water.
            player.setPosition(player.X, Sea.Instance.Level + 300);
            m_game.frames(2);
            // With the tower top still above the sea, a flooded player is taken home instead of
            // dying.
            Assert.Equal("TheGame.TeleportHomeWhenFlooded", player.currentMovement());
            Assert.False(player.Dead);
        }

        [Fact]
        public void AHelpSignShowsItsPictureNearbyAndTheCrankStartsAndStopsTheSea()
        {
            // HelpManager's private picture name, read through reflection.
            FieldInfo image = typeof(HelpManager).GetField("m_image", BindingFlags.NonPublic | BindingFlags.Instance);
            Player player = newGame();
            HelpSign sign = GameEntityFactory.Instance.createHelpSign(player.X, player.Y - 100, "HelpEat");
            // Near the player, the sign's picture comes up. Once the sign is moved 5000 up, the
            // picture goes away.
            Assert.True(m_game.runUntil(() => (string)image.GetValue(HelpManager.Instance) == "HelpEat", 120));
            sign.setPosition(sign.X, sign.Y - 5000);
            Assert.True(m_game.runUntil(() => (string)image.GetValue(HelpManager.Instance) != "HelpEat", 60));

            GameEntityFactory.Instance.createWaterTap(player.X + 40, player.Y - 50);
            m_game.frames(2);
            // The crank toggles, so the old state is kept to show that the press flips it. A
            // second press turns the tap back on if that flip turned it off.
            bool on = WaterTap.On;
            m_game.press(Keys.Up);
            Assert.NotEqual(on, WaterTap.On);
            if (!WaterTap.On)
                m_game.press(Keys.Up);
            float level = Sea.Instance.Level;
            m_game.frames(30);
            // A smaller level value is higher, so with the tap on the sea rises.
            Assert.True(Sea.Instance.Level < level);
            m_game.press(Keys.Up);
            Assert.False(WaterTap.On);
            level = Sea.Instance.Level;
            m_game.frames(10);
            // With the tap off, the level stays still.
            Assert.Equal(level, Sea.Instance.Level);
        }

        [Fact]
        public void EscapeOpensTheOptionsAsAPauseAndComingBackKeepsTheWorld()
        {
            Player player = newGame();
            // The stone starts in the air, 500 above the player.
            MoveableObject stone = GameEntityFactory.Instance.createMoveableObject(player.X + 200, player.Y - 500, MoveableObject.ObjectType.STONE);
            m_game.frames(2);
            Vector2 before = position(player);
            int entities = World.Instance.getNrOfEntities();
            m_game.press(Keys.Escape);
            Assert.IsType<OptionsState>(m_game.Current);
            Vector2 stoneBefore = position(stone);
            m_game.frames(30);
            // Paused: the stone in the air has not fallen meanwhile.
            Assert.Equal(stoneBefore, position(stone));
            m_game.press(Keys.Escape);
            Assert.IsType<PlayState>(m_game.Current);
            // Back in PlayState, the view follows the same player, the entity count is unchanged
            // and the player has moved at most 5.
            Assert.Same(player, View.Instance.Target);
            Assert.Equal(entities, World.Instance.getNrOfEntities());
            Assert.InRange(Vector2.Distance(before, position(player)), 0, 5);
        }

        [Fact]
        public void DeathTheFinalDoorAndADoorLeadToTheirStates()
        {
            // TheEndState's private death flag, read through reflection.
            FieldInfo death = typeof(TheEndState).GetField("m_death", BindingFlags.NonPublic | BindingFlags.Instance);
            Player player = newGame();
            Door door = GameEntityFactory.Instance.createDoor(player.X + 40, player.Y);
            m_game.frames(2);
            // Up at the door opens DreamState, and Enter there returns to PlayState with the same
            // player.
            m_game.press(Keys.Up);
            Assert.IsType<DreamState>(m_game.Current);
            m_game.frames(10);
            m_game.press(Keys.Enter);
            Assert.IsType<PlayState>(m_game.Current);
            Assert.Same(player, View.Instance.Target);

            // With the door gone, the next Up reaches the final door.
            door.deleteMe();
            GameEntityFactory.Instance.createFinalDoor(player.X + 40, player.Y);
            m_game.frames(2);
            m_game.press(Keys.Up);
            Assert.IsType<TheEndState>(m_game.Current);
            // Reached through the final door, the end screen is not a death.
            Assert.False((bool)death.GetValue(m_game.Current));

            // Flooded with the tower top under the sea too: nowhere to go home to.
            player = newGame();
            // The sea is set 100 above the tower top, so home is flooded too.
            Sea.Instance.Level = Tower.Instance.getTopPoint().Y - 100;
            player.setPosition(player.X, Sea.Instance.Level + 300);
            m_game.frames(2);
            // This time the player dies, and the end state records a death.
            Assert.True(player.Dead);
            Assert.IsType<TheEndState>(m_game.Current);
            Assert.True((bool)death.GetValue(m_game.Current));
        }

        [Fact]
        public void F2AndF3ReachTheEditorsAndF1ComesBack()
        {
            newGame();
            m_game.press(Keys.F2);
            // The current state's ToString is checked against the ground editor's full type name.
            Assert.Equal("TheGame.Code.States.GroundEditState", m_game.Current.ToString());
            m_game.press(Keys.F1);
            Assert.IsType<PlayState>(m_game.Current);
            m_game.press(Keys.F3);
            Assert.IsType<EntityEditState>(m_game.Current);
            m_game.press(Keys.F1);
            Assert.IsType<PlayState>(m_game.Current);
        }
    }
}
