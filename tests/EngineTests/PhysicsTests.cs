using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AdvanceMath;
using Physics2DDotNet;
using PerfectGameEngine;
using Xunit;

namespace EngineTests
{
    public class PhysicsTests
    {
        private class Mark : GroundEffect
        {
            public int Updates;
            public Mark(GroundNode node) : base(node, 100) { }
            public override void update(float dt) { Updates++; }
        }

        private static GroundLine line(float x1, float y1, float x2, float y2)
        {
            GroundNode a = GroundFactory.Instance.createGroundNode(x1, y1);
            GroundNode b = GroundFactory.Instance.createGroundNode(x2, y2);
            return GroundFactory.Instance.createGroundLine(a, b, GroundLine.LineType.NORMAL);
        }

        [Fact]
        public void DroppedCrateRestsOnGroundAndIgnorersLetBodiesPass()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(5000);
            // Ground with the ground-and-entity ignorer lets the crate fall through onto the line below.
            line(-300, 0, 100, 0).TheBody.CollisionIgnorer = CollisionGroups.s_ground_groundAndEntityIgnorer;
            GroundLine flat = line(-300, 100, 100, 100);
            GroundLine slope = GroundFactory.Instance.createGroundLine(flat.NextGroundNode, GroundFactory.Instance.createGroundNode(300, 40), GroundLine.LineType.NORMAL);
            List<object> groundTouched = new List<object>();
            flat.TheBody.Collided += (s, e) => { lock (groundTouched) groundTouched.Add(e.Other.Tag); };
            slope.TheBody.Collided += (s, e) => { lock (groundTouched) groundTouched.Add(e.Other.Tag); };
            Crate crate = new Crate(-100, -200);

            Assert.True(game.runUntil(() => crate.TheBody.State.Position.Linear.Y > 70 && System.Math.Abs(crate.TheBody.State.Velocity.Linear.Y) < 1, 5));
            game.run(0.3);
            // The crate's bottom (20 below its centre) sits on the line's top at y = 100.
            Assert.InRange(crate.TheBody.State.Position.Linear.Y, 79, 80.5f);
            Assert.InRange(crate.TheBody.State.Position.Linear.X, -101, -99);
            Assert.Equal(new object[] { flat }, crate.Touched.Distinct());
            // Lines meeting at a node overlap there but never report each other.
            lock (groundTouched)
            {
                Assert.Contains(crate, groundTouched);
                Assert.DoesNotContain(groundTouched, t => t is GroundLine);
            }
        }

        [Fact]
        public void WaterPushesSubmergedCratesUpWhileOthersFall()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(300);
            Crate under = new Crate(-200, 500);
            Crate above = new Crate(200, -300);
            game.run(0.3);
            Assert.True(under.TheBody.State.Position.Linear.Y < 490);
            Assert.True(above.TheBody.State.Position.Linear.Y > -290);

            // Moving the sea far down drops the old water, so the risen crate now sinks below the old surface.
            Sea.Instance.Level = 1900;
            World.Instance.changeWaterLevelPhysics();
            Helper.clearAll(under.TheBody);
            Assert.True(game.runUntil(() => under.TheBody.State.Position.Linear.Y > 400, 2));
        }

        [Fact]
        public void PointTestsFindTheBodyUnderAPointAndMissBesideIt()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(5000);
            // A sloped line from (-200,200) to (200,100), 20 thick below its top edge.
            line(-200, 200, 200, 100);
            GroundNode inside = GroundFactory.Instance.createGroundNode(0, 160);
            GroundNode beside = GroundFactory.Instance.createGroundNode(0, 140);
            Mark insideMark = new Mark(inside);
            Mark besideMark = new Mark(beside);
            inside.addGroundEffect(insideMark);
            beside.addGroundEffect(besideMark);
            game.run(0.2);
            // A node inside another line's body loses its effects; the one beside keeps them.
            Assert.Equal(1, insideMark.Updates);
            Assert.True(besideMark.Updates > 3);

            // The editor's pick: every body is asked whether the point lies in it, in its own space.
            Crate crate = new Crate(600, -600);
            crate.TheBody.IgnoresGravity = true;
            crate.TheBody.State.Position.Angular = (float)System.Math.PI / 4;
            game.run(0.1);
            Helper.clearAll(crate.TheBody);
            game.run(0.1);
            float cx = crate.TheBody.State.Position.Linear.X, cy = crate.TheBody.State.Position.Linear.Y;
            Body[] at(float x, float y)
            {
                IntersectionInfo info;
                return game.Physics.Bodies.Where(b => b.IsCollidable && b.Shape.CanGetIntersection
                    && b.Shape.TryGetIntersection(b.Matrices.ToBody * new Vector2D(x, y), out info)).ToArray();
            }
            // Turned by 45 degrees, the box reaches 28 below its centre but not 19 right and 19 down.
            Assert.Equal(new[] { crate.TheBody }, at(cx, cy + 27));
            Assert.Empty(at(cx + 19, cy + 19));
        }

        [Fact]
        public void DeletedEntitiesAndGroundLinesLeaveTheEngine()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(5000);
            Crate crate = new Crate(-100, -100);
            GroundLine ground = line(-300, 100, 100, 100);
            int removed = 0;
            crate.TheBody.Removed += (s, e) => Interlocked.Increment(ref removed);
            game.run(0.1);
            Assert.Contains(crate.TheBody, game.Physics.Bodies);
            Assert.Contains(ground.TheBody, game.Physics.Bodies);

            crate.deleteMe();
            ground.PreviousGroundNode.deleteMe();
            game.run(0.1);
            Assert.DoesNotContain(crate.TheBody, game.Physics.Bodies);
            Assert.DoesNotContain(ground.TheBody, game.Physics.Bodies);
            Assert.Equal(1, removed);
            Assert.Empty(World.Instance.getEnts("Things").getEnts());
            Assert.Empty(World.Instance.getGroundLines());
        }

        [Fact]
        public void PausingTheWorldStopsThePhysicsTimer()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(5000);
            Crate crate = new Crate(-100, -100);
            World.Instance.Paused = true;
            Thread.Sleep(100);
            int steps = game.PhysicsSteps;
            float y = crate.TheBody.State.Position.Linear.Y;
            Thread.Sleep(300);
            Assert.Equal(steps, game.PhysicsSteps);
            Assert.Equal(y, crate.TheBody.State.Position.Linear.Y);

            World.Instance.Paused = false;
            Thread.Sleep(300);
            Assert.True(game.PhysicsSteps > steps + 5);
            Assert.True(crate.TheBody.State.Position.Linear.Y > y);
        }
    }
}
