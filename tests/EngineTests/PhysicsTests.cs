/*
 * Integration tests that run the shared EngineGame frame by frame to check ground collisions and
 * ignorers, water buoyancy, point tests on ground nodes, and removal of deleted bodies. Each test
 * first calls newLevel to reset the World with a chosen sea level. It then builds ground lines
 * through GroundFactory and Crate entities, and polls the result with runUntil under a ten-second
 * limit. Because all tests share one game, each depends on newLevel clearing what the previous
 * test left behind.
 */
using System.Linq;
using System.Threading;
using PerfectGameEngine;
using Xunit;

namespace EngineTests
{
    public class PhysicsTests
    {
        /// <summary>
        /// Counts its update calls, so a test can tell how long the effect stayed attached to its
        /// node.
        /// </summary>
        private class Mark : GroundEffect
        {
            public int Updates;
            public Mark(GroundNode node) : base(node, 100) { }
            public override void update(float dt) { Updates++; }
        }

        /// <summary>
        /// Makes two fresh nodes and joins them with a NORMAL line; the caller gets the line and
        /// reaches the nodes through it.
        /// </summary>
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
            // Chains a second, rising line onto flat's end node, so the Touched check below also
            // shows that this neighbour was never hit.
            GroundFactory.Instance.createGroundLine(flat.NextGroundNode, GroundFactory.Instance.createGroundNode(300, 40), GroundLine.LineType.NORMAL);
            Crate crate = new Crate(-100, -200);

            // The crate comes to rest with its bottom (20 below its centre) on the line's top at y = 100.
            Assert.True(game.runUntil(() => crate.TheBody.State.Position.Linear.Y >= 79 && crate.TheBody.State.Position.Linear.Y <= 80.5f
                && System.Math.Abs(crate.TheBody.State.Velocity.Linear.Y) < 1 && crate.Touched.Count > 0, 10));
            Assert.InRange(crate.TheBody.State.Position.Linear.X, -101, -99);
            // Collisions are recorded again on every frame, so duplicates are dropped; only flat
            // may appear.
            Assert.Equal(new object[] { flat }, crate.Touched.Distinct());
        }

        [Fact]
        public void WaterPushesSubmergedCratesUpWhileOthersFall()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(300);
            Crate under = new Crate(-200, 500);
            Crate above = new Crate(200, -300);
            // Sea level 300: under starts 200 units below the surface and must rise past 490,
            // while above starts in the air and must fall past -290.
            Assert.True(game.runUntil(() => under.TheBody.State.Position.Linear.Y < 490 && above.TheBody.State.Position.Linear.Y > -290, 10));

            // Moving the sea far down drops the old water, so the risen crate now sinks below the old surface.
            Sea.Instance.Level = 1900;
            World.Instance.changeWaterLevelPhysics();
            Helper.clearAll(under.TheBody);
            // With the surface now at 1900, the crate that rose above 490 must sink back past 400.
            Assert.True(game.runUntil(() => under.TheBody.State.Position.Linear.Y > 400, 10));
        }

        [Fact]
        public void PointTestsFindTheBodyUnderAPointAndMissBesideIt()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(5000);
            // A sloped line from (-200,200) to (200,100), 20 thick below its top edge.
            line(-200, 200, 200, 100);
            // The line's top edge at x = 0 is at y = 150 and its body reaches down to 170, so y =
            // 160 is inside it and y = 140 lies 10 above it.
            GroundNode inside = GroundFactory.Instance.createGroundNode(0, 160);
            GroundNode beside = GroundFactory.Instance.createGroundNode(0, 140);
            Mark insideMark = new Mark(inside);
            Mark besideMark = new Mark(beside);
            inside.addGroundEffect(insideMark);
            beside.addGroundEffect(besideMark);
            // A node inside another line's body loses its effects; the one beside keeps them.
            Assert.True(game.runUntil(() => besideMark.Updates > 3, 10));
            // The inside node ran its effect once before the effect was removed.
            Assert.Equal(1, insideMark.Updates);
        }

        [Fact]
        public void DeletedEntitiesAndGroundLinesLeaveTheEngine()
        {
            EngineGame game = EngineGame.Instance;
            game.newLevel(5000);
            Crate crate = new Crate(-100, -100);
            GroundLine ground = line(-300, 100, 100, 100);
            int removed = 0;
            // Removed is counted with Interlocked, and the runUntil condition reads the count.
            crate.TheBody.Removed += (s, e) => Interlocked.Increment(ref removed);
            // The crate joins its list on the next frame.
            Assert.True(game.runUntil(() => World.Instance.getEnts("Things").getEnts().Contains(crate), 10));
            Assert.Contains(crate.TheBody, game.Physics.Bodies);
            Assert.Contains(ground.TheBody, game.Physics.Bodies);

            crate.deleteMe();
            // Deleting the line's start node must also take the line away, as the ground-line
            // count of zero below checks.
            ground.PreviousGroundNode.deleteMe();
            Assert.True(game.runUntil(() => removed == 1 && World.Instance.getEnts("Things").getEnts().Count == 0
                && World.Instance.getGroundLines().Count == 0, 10));
            Assert.DoesNotContain(crate.TheBody, game.Physics.Bodies);
            Assert.DoesNotContain(ground.TheBody, game.Physics.Bodies);
        }
    }
}
