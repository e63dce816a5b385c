/*
 * Drives the game through its real entry point and through its screens, one frame at a time, using
 * the shared TestGame. runMain writes a settings file into a fresh temporary directory and
 * redirects the working directory and standard error there. It then invokes the non-public
 * Program.Main and returns what was written to standard error, restoring both globals in finally
 * even if Main throws. The other tests move the shared game between states with goTo or key
 * presses. They then assert on the current state, the World singleton, static engine flags or
 * files under Content. The game and World persist between tests, so most tests first reset to a
 * known state with toStartMenu, goTo or R instead of relying on earlier tests.
 */
using System;
using System.Diagnostics;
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
    /// The start (Program.Main up to the ownership check) and the screens ManifestoGame joins:
    /// start menu, new game, options, credits, the end, both editors, stats overlay and toggles.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The {0} slot is where a test inserts extra tags; the tests use it to leave out or supply
        /// the useVSync tag.
        /// </summary>
        private const string Settings = "<Settings><width>800</width><height>600</height><fullscreen>false</fullscreen>"
            + "<music>true</music><postfx>false</postfx>{0}</Settings>";

        /// <summary>
        /// xUnit builds a new StartTests for every test, but TestGame.Instance hands each one the
        /// same game.
        /// </summary>
        private readonly TestGame m_game;

        public StartTests()
        {
            // Program.Main closes the log when it returns; SaveManager.load writes to it.
            Logger.Instance.setup(Path.GetTempFileName());
            // The log is set up before the game is fetched, so each test gets a fresh temporary
            // log file.
            m_game = TestGame.Instance;
        }

        private static string runMain(string settings)
        {
            string oldDir = Directory.GetCurrentDirectory();
            // Every call gets a new, empty directory, so the two runMain calls in one test never
            // see each other's files.
            string dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "Content"));
            File.WriteAllText(Path.Combine(dir, "Content/Settings.xml"), settings);
            TextWriter oldError = Console.Error;
            StringWriter error = new StringWriter();
            Console.SetError(error);
            // The working directory is switched last, so a relative Content/Settings.xml path
            // resolves to the file just written.
            Directory.SetCurrentDirectory(dir);
            try
            {
                // Program and Main are not public, so they are reached by reflection through the
                // ManifestoGame assembly; an exception from Main arrives wrapped in a
                // TargetInvocationException.
                typeof(ManifestoGame).Assembly.GetType("TheGame.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDir);
                Console.SetError(oldError);
            }
            // The text is read after standard error is restored, so it holds everything Main wrote
            // while it ran.
            return error.ToString();
        }

        /// <summary>Moves the pointer to a point of the window; buttons go through the X server like a user's.</summary>
        private static void mouse(int x, int y, string xdotoolArgs)
        {
            // With null arguments only the pointer moves, which is how a drag continues while a
            // button stays down.
            Mouse.SetPosition(x, y);
            if (xdotoolArgs != null)
                Process.Start("xdotool", xdotoolArgs).WaitForExit();
        }

        private static void wheelDown()
        {
            FieldInfo scroll = typeof(Mouse).GetField("ScrollY", BindingFlags.NonPublic | BindingFlags.Static);
            // MonoGame keeps the wheel total in the private ScrollY field; lowering it by 120 is
            // read by the game as one step down.
            scroll.SetValue(null, (int)scroll.GetValue(null) - 120);
        }

        private void toStartMenu()
        {
            // goTo already runs the frame that makes the switch; the extra frame lets the start
            // menu run once before any key arrives.
            m_game.goTo("TheGame.Code.States.StartMenuState", "");
            m_game.frames(1);
        }

        [Fact]
        public void MainReportsAMissingTagAndStopsAtTheOwnershipCheck()
        {
            // The first run leaves out useVSync, so Main stops at the settings check; the second
            // supplies it, so Main reaches the ownership check and its failure message.
            Assert.Contains("Error in Settings.xml! No <useVSync> tag.", runMain(string.Format(Settings, "")));
            Assert.Contains("Steam signing process failed.", runMain(string.Format(Settings, "<useVSync>false</useVSync>")));
        }

        [Fact]
        public void StartMenuUpDownAndEnterReachEveryChoice()
        {
            bool quit = false;
            // Cancelling the exit keeps the shared game alive for later tests, and quit records
            // that the Quit choice fired.
            EventHandler<ExitingEventArgs> cancel = (s, e) => { quit = true; e.Cancel = true; };
            m_game.Exiting += cancel;
            try
            {
                toStartMenu();
                m_game.press(Keys.Down);
                m_game.press(Keys.Enter);
                Assert.IsType<OptionsState>(m_game.Current);
                m_game.press(Keys.Escape);
                Assert.IsType<StartMenuState>(m_game.Current);

                // The counts assume the cursor stays on the options row when the menu comes back;
                // four downs and one up move three rows on, to credits.
                m_game.press(Keys.Down);
                m_game.press(Keys.Down);
                m_game.press(Keys.Down);
                m_game.press(Keys.Down);
                m_game.press(Keys.Up);
                m_game.press(Keys.Enter);
                Assert.IsType<CreditsState>(m_game.Current);
                m_game.press(Keys.Enter);
                Assert.IsType<StartMenuState>(m_game.Current);

                // Counting on from credits, three more rows reach the choice that exits.
                m_game.press(Keys.Down);
                m_game.press(Keys.Down);
                m_game.press(Keys.Down);
                m_game.press(Keys.Enter);
                Assert.True(quit);

                // Rebuilding the start menu resets the cursor before the last choice is tried.
                toStartMenu();
                m_game.press(Keys.Up);
                m_game.press(Keys.Enter);
                Assert.IsType<PlayState>(m_game.Current);
            }
            finally
            {
                // Removing the handler stops it, and the flag it captures, from outliving this
                // test.
                m_game.Exiting -= cancel;
            }
        }

        [Fact]
        public void NewGameLoadsTheLevelAndReachesPlayStateWithTheSpawnersCreatures()
        {
            m_game.goTo("TheGame.Code.States.StartLevelState", "");
            // Two frames after the switch frame are enough to reach PlayState.
            m_game.frames(2);
            Assert.IsType<PlayState>(m_game.Current);
            // The counts of spawners and help signs, and the presence of each creature kind, come
            // from the level that StartLevelState loads.
            Assert.Equal(4, World.Instance.getEnts("OtherObjects").getEnts().OfType<CreatureSpawner>().Count());
            var creatures = World.Instance.getEnts("Creatures").getEnts();
            Assert.Contains(creatures, e => e is Filur);
            Assert.Contains(creatures, e => e is Bird);
            Assert.Contains(creatures, e => e is Snail);
            Assert.Contains(creatures, e => e is Elk);
            Assert.Single(World.Instance.getEnts("OtherObjects").getEnts().OfType<Player>());
            Assert.Equal(9, World.Instance.getEnts("Signs").getEnts().OfType<HelpSign>().Count());
        }

        [Fact]
        public void OptionsChangeVsyncMusicAndVolumeAndReturnToTheStateTheyCameFrom()
        {
            toStartMenu();
            m_game.press(Keys.Down);
            m_game.press(Keys.Enter);
            OptionsState options = (OptionsState)m_game.Current;
            // The old value is recorded so that the assert checks for a change in either
            // direction, because earlier tests may have toggled it.
            bool vsync = PerfectGame.TheGraphicsDeviceManager.SynchronizeWithVerticalRetrace;
            // Down skips the two dividers to the fullscreen row; the next row is vsync.
            m_game.press(Keys.Down);
            m_game.press(Keys.Down);
            m_game.press(Keys.Enter);
            Assert.NotEqual(vsync, PerfectGame.TheGraphicsDeviceManager.SynchronizeWithVerticalRetrace);
            // Past the ten resolutions and the sound dividers: music, then volume.
            for (int i = 0; i < 11; i++)
                m_game.press(Keys.Down);
            bool music = World.Instance.MusicIsOn;
            m_game.press(Keys.Enter);
            Assert.NotEqual(music, World.Instance.MusicIsOn);
            m_game.press(Keys.Down);
            // Left is held for ten frames, then released and one more frame is run, so that no
            // held key leaks into Escape.
            TestGame.hold(Keys.Left);
            m_game.frames(10);
            TestGame.hold();
            m_game.frames(1);
            // The rows are read from the private m_menuChoices list; the last row is volume, whose
            // name ends in the number.
            System.Collections.Generic.List<MenuChoice> rows = (System.Collections.Generic.List<MenuChoice>)typeof(OptionsState)
                .GetField("m_menuChoices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options);
            // Held Left lowers the volume from its 80 by 1 each update (a slow frame runs several).
            Assert.InRange(int.Parse(rows.Last().getName().Substring("Volume: ".Length)), 0, 79);
            // Escape goes back to the start menu because that is where the options were opened
            // from.
            m_game.press(Keys.Escape);
            Assert.IsType<StartMenuState>(m_game.Current);
        }

        [Fact]
        public void CreditsAndTheEndReturnToTheStartMenu()
        {
            m_game.goTo("TheGame.Code.States.CreditsState", "");
            m_game.press(Keys.Escape);
            Assert.IsType<StartMenuState>(m_game.Current);

            // TheEndState is entered with Death as its creation string.
            m_game.goTo("TheGame.Code.States.TheEndState", "Death");
            // Input is ignored for the first five seconds.
            m_game.press(Keys.Enter);
            Assert.IsType<TheEndState>(m_game.Current);
            // 300 frames are five seconds at MonoGame's default 60 updates per second.
            m_game.frames(300);
            m_game.press(Keys.Enter);
            Assert.IsType<StartMenuState>(m_game.Current);
        }

        [Fact]
        public void GroundEditorMakesAndLinksNodesChangesALinesTypeSavesAndLoads()
        {
            // The old save is deleted so that the Exists check can pass only on the file written
            // by F5.
            File.Delete("Content/save1.xml");
            m_game.goTo("TheGame.Code.States.GroundEditState", "");
            // R clears the world, as the node count of 0 after the later R shows.
            m_game.press(Keys.R);
            mouse(100, 300, "click 3");
            m_game.frames(1);

            // Ctrl and the held button lay a node every 64 units; Alt makes the second line spiky.
            TestGame.hold(Keys.LeftControl);
            mouse(100, 300, "mousedown 1");
            m_game.frames(2);
            mouse(200, 300, null);
            m_game.frames(1);
            TestGame.hold(Keys.LeftControl, Keys.LeftAlt);
            mouse(300, 300, null);
            m_game.frames(1);
            TestGame.hold();
            mouse(300, 300, "mouseup 1");
            m_game.frames(1);
            // Ctrl and a click on the first node links the selected last node to it.
            TestGame.hold(Keys.LeftControl);
            mouse(100, 300, "mousedown 1");
            m_game.frames(1);
            TestGame.hold();
            mouse(100, 300, "mouseup 1");
            m_game.frames(1);

            // The drag lays three nodes and two lines, and linking back to the first node adds a
            // third line; only the segment drawn with Alt is spiky.
            Assert.Equal(3, World.Instance.getNrOfGroundNodes());
            Assert.Equal(3, World.Instance.getNrOfGroundLines());
            Assert.Single(World.Instance.getGroundLines(), l => l.TheLineType == GroundLine.LineType.SPIKY);

            // F5 saves, R empties the world, and F9 loads, so the counts below can only come from
            // the file.
            m_game.press(Keys.F5);
            Assert.True(File.Exists("Content/save1.xml"));
            m_game.press(Keys.R);
            Assert.Equal(0, World.Instance.getNrOfGroundNodes());
            m_game.press(Keys.F9);
            Assert.Equal(3, World.Instance.getNrOfGroundNodes());
            Assert.Equal(3, World.Instance.getNrOfGroundLines());
            Assert.Single(World.Instance.getGroundLines(), l => l.TheLineType == GroundLine.LineType.SPIKY);
        }

        [Fact]
        public void EntityEditorPlacesAnEntityOfEachKindAndSaves()
        {
            File.Delete("Content/save1.xml");
            m_game.goTo("TheGame.Code.States.EntityEditState", "");
            // An empty world, paused so that nothing placed falls away before the save.
            m_game.press(Keys.R);
            m_game.press(Keys.P);
            // One placement is made for each value of EntityToCreate, 20 pixels apart, so no two
            // entities share a spot.
            int kinds = Enum.GetValues(typeof(EntityEditState.EntityToCreate)).Length;
            for (int i = 0; i < kinds; i++)
            {
                mouse(30 + i * 20, 200, "mousedown 1");
                m_game.frames(1);
                mouse(30 + i * 20, 200, "mouseup 1");
                m_game.frames(1);
                if (i == 2)
                {
                    // A piece besides the tower: Ctrl and the wheel pick the next piece type; fifteen
                    // steps pass BASE, the last, and come round to FRAME.
                    TestGame.hold(Keys.LeftControl);
                    for (int step = 0; step < 15; step++)
                    {
                        wheelDown();
                        m_game.frames(1);
                    }
                    TestGame.hold();
                    mouse(30 + i * 20, 260, "mousedown 1");
                    m_game.frames(1);
                    mouse(30 + i * 20, 260, "mouseup 1");
                    m_game.frames(1);
                }
                // One wheel step after each placement moves on to the next kind to create.
                wheelDown();
                m_game.frames(1);
            }
            m_game.press(Keys.F5);

            string save = File.ReadAllText("Content/save1.xml");
            // Each placed kind must appear in the save as an element named after its full type
            // name.
            foreach (string kind in new[] { "Player", "Tower", "Piece", "Seed", "Fruit", "CreatureSpawner", "Filur", "Bird", "Snail",
                "Elk", "Devo", "MoveableObject", "Boat", "WaterTap", "Cloud", "Door", "FinalDoor", "Moon", "MoonSign" })
                Assert.Contains("<TheGame." + kind + ">", save);
            Assert.Contains("<PerfectGameEngine.HelpSign>", save);
            Assert.Contains("<PerfectGameEngine.GroundSafeZone>", save);
        }

        [Fact]
        public void CtrlFTogglesTheStatsOverlayAndNumPad1StopsUpdates()
        {
            toStartMenu();
            // The starting value is recorded because the shared game may already show the stats.
            bool shown = PerfectGame.m_showStats;
            m_game.press(Keys.LeftControl, Keys.F);
            Assert.NotEqual(shown, PerfectGame.m_showStats);
            m_game.press(Keys.LeftControl, Keys.F);
            Assert.Equal(shown, PerfectGame.m_showStats);

            // After the first NumPad1, Down and Enter leave the start menu as it was; the second
            // NumPad1 lets updates run again, so the same keys open the options.
            m_game.press(Keys.NumPad1);
            m_game.press(Keys.Down);
            m_game.press(Keys.Enter);
            Assert.IsType<StartMenuState>(m_game.Current);
            m_game.press(Keys.NumPad1);
            m_game.press(Keys.Down);
            m_game.press(Keys.Enter);
            Assert.IsType<OptionsState>(m_game.Current);
        }
    }
}
