using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using PerfectGameEngine;
using TheGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheGameTests
{
    /// <summary>
    /// The game as Program.Main creates it once the ownership check has passed, run one frame at a
    /// time. The engine's singletons live for the whole test process, so all tests share one game.
    /// Keys are held by handing MonoGame the key list that SDL's key events would fill.
    /// </summary>
    public class TestGame : ManifestoGame
    {
        private static TestGame s_game;

        private TestGame() : base(800, 600, false, false, false) { }

        public static TestGame Instance
        {
            get
            {
                if (s_game == null)
                {
                    s_game = new TestGame();
                    s_game.RunOneFrame();
                }
                return s_game;
            }
        }

        public State Current { get { return m_state; } }

        public T state<T>() where T : State { return (T)m_states.Find(s => s is T); }

        public void frames(int count)
        {
            for (int i = 0; i < count; i++)
                RunOneFrame();
        }

        public static void hold(params Keys[] keys)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(keys) });
        }

        /// <summary>Frames until the condition holds (the game may run several updates in a frame).</summary>
        public bool runUntil(System.Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                frames(1);
            return condition();
        }

        /// <summary>Presses the keys together for one frame and releases them for one.</summary>
        public void press(params Keys[] keys)
        {
            hold(keys);
            frames(1);
            hold();
            frames(1);
        }

        /// <summary>Switches the game to the named state as a state's own ChangeToThisState does.</summary>
        public void goTo(string stateName, string creationString)
        {
            m_state.ChangeToThisState = stateName;
            m_state.CreationString = creationString;
            frames(1);
        }
    }
}
