using System;
using System.Collections.Generic;
using System.Diagnostics;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;
using PerfectGameEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EngineTests
{
    /// <summary>
    /// The engine's own game loop (PerfectGame) with a state that only updates and draws the World, run one
    /// frame at a time. The engine's singletons live for the whole process, so all tests share one game.
    /// </summary>
    public class EngineGame : PerfectGame
    {
        private static EngineGame s_game;

        private class WorldState : State
        {
            public override void enter(string creationStringFromPreviousState) { }
            public override void exit() { }
            public override void update(float dt) { World.Instance.update(dt); }
            public override void render(float dt) { World.Instance.render(dt, true); }
        }

        private EngineGame() : base(800, 600, false, false)
        {
            m_state = new WorldState();
            m_states.Add(m_state);
        }

        public static EngineGame Instance
        {
            get
            {
                if (s_game == null)
                {
                    s_game = new EngineGame();
                    s_game.RunOneFrame();
                    World.Instance.createEntityList("Things");
                    World.Instance.createEntityList("Plants");
                }
                return s_game;
            }
        }

        public PhysicsEngine Physics { get { return m_physicsEngine; } }

        /// <summary>An empty level (World.reset) with the sea at the given level.</summary>
        public void newLevel(float seaLevel)
        {
            Sea.Instance.Level = seaLevel;
            World.Instance.Paused = false;
            World.Instance.reset();
        }

        /// <summary>Runs frames until the condition holds or the time is up; returns the condition.</summary>
        public bool runUntil(Func<bool> condition, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                RunOneFrame();
            return condition();
        }
    }

    /// <summary>
    /// A 40x40 box entity of mass 1, set up as the game's entity factory sets up entities: its body is tagged
    /// with it, reports collisions to it and goes into the engine and the World's "Things" list.
    /// </summary>
    public class Crate : Entity
    {
        public List<object> Touched = new List<object>();

        public Crate(float x, float y)
        {
            Body body = new Body(new PhysicsState(), new PolygonShape(VertexHelper.CreateRectangle(40, 40), 1), new MassInfo(1, float.PositiveInfinity), new Coefficients(0, 0.5f), new Lifespan());
            body.Tag = this;
            body.CollisionIgnorer = CollisionGroups.s_entity_noIgnorer;
            body.Collided += bodyCollided;
            PhysicsEngine engine = World.Instance.ThePhysicsEngine;
            setPhysics(engine, body);
            setPosition(x, y);
            engine.AddBody(body);
            World.Instance.addEntity(this, "Things");
        }

        public override void collisionHandling()
        {
            lock (m_collisions)
            {
                foreach (CollisionEventArgs e in m_collisions)
                    Touched.Add(e.Other.Tag);
            }
        }
    }
}
