// Replaces Physics2D.Net (Physics2DDotNet) for this project: the engine, its timer thread, the gravity and water
// logics, the broad phase and the sequential-impulses solver. Only members the repository calls.
//
// Collided events: raised on the physics thread after every step, once per body and per touching pair, for as long
// as the two bodies touch (Creature/AiCreature gather them in Entity.m_collisions and clear the list on each update).
// Update(dt, trueDt) advances the simulation by dt, the timer's fixed interval.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Numerics;
using System.Threading;
using AdvanceMath;
using AdvanceMath.Geometry2D;
using Physics2DDotNet.Detectors;
using Physics2DDotNet.Ignorers;
using Physics2DDotNet.PhysicsLogics;
using Physics2DDotNet.Solvers;

namespace Physics2DDotNet
{
    public delegate void PhysicsCallback(float dt, float trueDt);

    public abstract class PhysicsLogic
    {
        private Lifespan m_lifetime;

        protected PhysicsLogic(Lifespan lifetime)
        {
            m_lifetime = lifetime;
        }

        public Lifespan Lifetime
        {
            get { return m_lifetime; }
        }

        /// <summary>
        /// Adds this logic's forces to the bodies for one step; gravity is the sum of the engine's gravity fields.
        /// </summary>
        internal abstract void runLogic(float dt, List<Body> bodies, Vector2 gravity);
    }

    /// <summary>
    /// Bodies and logics added from any thread wait until the next Update, which also drops expired ones. Events are
    /// raised outside the engine's lock, on the thread that calls Update or Clear.
    /// </summary>
    public class PhysicsEngine
    {
        private readonly object m_lock = new object();
        private List<Body> m_bodies = new List<Body>();
        private List<Body> m_pendingBodies = new List<Body>();
        private List<PhysicsLogic> m_logics = new List<PhysicsLogic>();
        private List<PhysicsLogic> m_pendingLogics = new List<PhysicsLogic>();

        public event EventHandler<CollectionEventArgs<Body>> BodiesAdded;
        public event EventHandler<CollectionEventArgs<Body>> BodiesRemoved;
#pragma warning disable CS0067 // no joints exist, so the joint events never fire
        public event EventHandler<CollectionEventArgs<Joint>> JointsAdded;
        public event EventHandler<CollectionEventArgs<Joint>> JointsRemoved;
#pragma warning restore CS0067
        public event EventHandler<CollectionEventArgs<PhysicsLogic>> LogicsAdded;
        public event EventHandler<CollectionEventArgs<PhysicsLogic>> LogicsRemoved;

        public BroadPhaseCollisionDetector BroadPhase { get; set; }

        public SequentialImpulsesSolver Solver { get; set; }

        /// <summary>
        /// A snapshot of the bodies that are not expired, counting those added since the last Update.
        /// </summary>
        public ReadOnlyCollection<Body> Bodies
        {
            get
            {
                lock (m_lock)
                {
                    List<Body> all = new List<Body>(m_bodies);
                    all.AddRange(m_pendingBodies);
                    all.RemoveAll(b => b.Lifetime.IsExpired);
                    return all.AsReadOnly();
                }
            }
        }

        public void AddBody(Body body)
        {
            lock (m_lock)
            {
                m_pendingBodies.Add(body);
            }
        }

        public void AddLogic(PhysicsLogic logic)
        {
            lock (m_lock)
            {
                m_pendingLogics.Add(logic);
            }
        }

        /// <summary>
        /// Removes every body and logic, also those not yet stepped.
        /// </summary>
        public void Clear()
        {
            List<Body> bodies;
            List<PhysicsLogic> logics;
            lock (m_lock)
            {
                bodies = new List<Body>(m_bodies);
                bodies.AddRange(m_pendingBodies);
                logics = new List<PhysicsLogic>(m_logics);
                logics.AddRange(m_pendingLogics);
                m_bodies.Clear();
                m_pendingBodies.Clear();
                m_logics.Clear();
                m_pendingLogics.Clear();
            }
            raiseRemoved(bodies, logics);
        }

        public void Update(float dt, float trueDt)
        {
            List<Body> addedBodies, removedBodies;
            List<PhysicsLogic> addedLogics, removedLogics;
            List<Body[]> touching;
            lock (m_lock)
            {
                addedBodies = new List<Body>(m_pendingBodies);
                m_bodies.AddRange(m_pendingBodies);
                m_pendingBodies.Clear();
                addedLogics = new List<PhysicsLogic>(m_pendingLogics);
                m_logics.AddRange(m_pendingLogics);
                m_pendingLogics.Clear();
                removedBodies = m_bodies.FindAll(b => b.Lifetime.IsExpired);
                m_bodies.RemoveAll(b => b.Lifetime.IsExpired);
                removedLogics = m_logics.FindAll(l => l.Lifetime.IsExpired);
                m_logics.RemoveAll(l => l.Lifetime.IsExpired);
                touching = step(dt);
            }
            if (addedBodies.Count > 0 && BodiesAdded != null)
                BodiesAdded(this, new CollectionEventArgs<Body>(addedBodies));
            if (addedLogics.Count > 0 && LogicsAdded != null)
                LogicsAdded(this, new CollectionEventArgs<PhysicsLogic>(addedLogics));
            raiseRemoved(removedBodies, removedLogics);
            foreach (Body[] pair in touching)
            {
                pair[0].onCollided(pair[1]);
                pair[1].onCollided(pair[0]);
            }
        }

        private void raiseRemoved(List<Body> bodies, List<PhysicsLogic> logics)
        {
            if (bodies.Count > 0 && BodiesRemoved != null)
                BodiesRemoved(this, new CollectionEventArgs<Body>(bodies));
            if (logics.Count > 0 && LogicsRemoved != null)
                LogicsRemoved(this, new CollectionEventArgs<PhysicsLogic>(logics));
            foreach (Body b in bodies)
                b.onRemoved();
        }

        /// <summary>
        /// One step: forces and logics change velocities, contacts are solved, then bodies move.
        /// </summary>
        private List<Body[]> step(float dt)
        {
            Vector2 gravity = Vector2.Zero;
            foreach (PhysicsLogic logic in m_logics)
            {
                GravityField field = logic as GravityField;
                if (field != null)
                    gravity += field.m_gravity;
            }
            foreach (Body b in m_bodies)
                b.beginStep();
            foreach (PhysicsLogic logic in m_logics)
                logic.runLogic(dt, m_bodies, gravity);
            foreach (Body b in m_bodies)
            {
                if (b.IsStatic)
                    continue;
                b.m_v += (b.m_stepForce * b.m_invMass + new Vector2(b.State.Acceleration.Linear.X, b.State.Acceleration.Linear.Y)) * dt;
                b.m_w += (b.m_stepTorque * b.m_invInertia + b.State.Acceleration.Angular) * dt;
            }
            List<Body[]> touching = Solver.solve(BroadPhase.detect(m_bodies), dt, gravity.Length());
            foreach (Body b in m_bodies)
            {
                if (!b.IsStatic)
                    b.endStep(dt);
            }
            return touching;
        }
    }

    /// <summary>
    /// While IsRunning, calls the callback on a background thread about every interval seconds, with the interval
    /// as dt and the measured time since the previous call as trueDt. Only one thread is ever created.
    /// </summary>
    public class PhysicsTimer
    {
        private readonly object m_lock = new object();
        private PhysicsCallback m_callback;
        private float m_interval;
        private Thread m_thread;
        private bool m_isRunning;

        public PhysicsTimer(PhysicsCallback callback, float targetInterval)
        {
            m_callback = callback;
            m_interval = targetInterval;
        }

        public bool IsRunning
        {
            set
            {
                lock (m_lock)
                {
                    m_isRunning = value;
                    if (value && m_thread == null)
                    {
                        m_thread = new Thread(run);
                        m_thread.IsBackground = true;
                        m_thread.Name = "PhysicsTimer";
                        m_thread.Start();
                    }
                    Monitor.PulseAll(m_lock);
                }
            }
        }

        private void run()
        {
            Stopwatch watch = Stopwatch.StartNew();
            double last = -m_interval;
            while (true)
            {
                lock (m_lock)
                {
                    while (!m_isRunning)
                    {
                        Monitor.Wait(m_lock);
                        last = watch.Elapsed.TotalSeconds - m_interval;
                    }
                }
                double now = watch.Elapsed.TotalSeconds;
                m_callback(m_interval, (float)(now - last));
                last = now;
                double wait = m_interval - (watch.Elapsed.TotalSeconds - now);
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }
    }
}

namespace Physics2DDotNet.PhysicsLogics
{
    using Physics2DDotNet;

    /// <summary>
    /// Accelerates every movable body that doesn't ignore gravity.
    /// </summary>
    public class GravityField : PhysicsLogic
    {
        internal Vector2 m_gravity;

        public GravityField(Vector2D gravity, Lifespan lifetime)
            : base(lifetime)
        {
            m_gravity = new Vector2(gravity.X, gravity.Y);
        }

        internal override void runLogic(float dt, List<Body> bodies, Vector2 gravity)
        {
            foreach (Body b in bodies)
            {
                if (!b.IsStatic && !b.m_ignoresGravity)
                    b.m_stepForce += m_gravity / b.m_invMass;
            }
        }
    }

    /// <summary>
    /// Fluid on the inner side of a line. A movable body's submerged area A (its shape clipped at the line) gets
    /// buoyancy -density * A * gravity at the submerged centroid (only for bodies that feel gravity), and drag
    /// -dragCoefficient * density * A * (velocity - fluidVelocity), capped so it can at most stop the body in a step.
    /// </summary>
    public class LineFluidLogic : PhysicsLogic
    {
        private Vector2 m_normal;
        private float m_d;
        private float m_dragCoefficient;
        private float m_density;
        private Vector2 m_fluidVelocity;

        public LineFluidLogic(Line line, float dragCoefficient, float density, Vector2D fluidVelocity, Lifespan lifetime)
            : base(lifetime)
        {
            m_normal = new Vector2(line.m_nx, line.m_ny);
            m_d = line.m_d;
            m_dragCoefficient = dragCoefficient;
            m_density = density;
            m_fluidVelocity = new Vector2(fluidVelocity.X, fluidVelocity.Y);
        }

        internal override void runLogic(float dt, List<Body> bodies, Vector2 gravity)
        {
            foreach (Body b in bodies)
            {
                if (b.IsStatic || b.m_world.Length < 3)
                    continue;
                Vector2 centroid;
                float area = PolygonMath.ClipArea(b.m_world, m_normal, m_d, out centroid);
                if (area <= 1e-6f)
                    continue;
                if (!b.m_ignoresGravity)
                {
                    Vector2 buoyancy = -m_density * area * gravity;
                    b.m_stepForce += buoyancy;
                    b.m_stepTorque += PolygonMath.Cross(centroid - b.m_pos, buoyancy);
                }
                float rate = Math.Min(m_dragCoefficient * m_density * area * b.m_invMass, 1 / dt);
                b.m_stepForce -= rate * (b.m_v - m_fluidVelocity) / b.m_invMass;
                if (b.m_invInertia > 0)
                    b.m_stepTorque -= rate * b.m_w / b.m_invInertia;
            }
        }
    }
}

namespace Physics2DDotNet.Detectors
{
    using Physics2DDotNet;

    /// <summary>
    /// Sort and sweep on the bodies' bounds along X. Pairs are left out when a body is not collidable or has no
    /// area, when both are static, or when their ignorers say so.
    /// </summary>
    public abstract class BroadPhaseCollisionDetector
    {
        internal List<Body[]> detect(List<Body> bodies)
        {
            List<Body> sorted = bodies.FindAll(b => b.m_isCollidable && b.m_world.Length >= 3);
            sorted.Sort((a, b) => a.m_minX.CompareTo(b.m_minX));
            List<Body[]> pairs = new List<Body[]>();
            for (int i = 0; i < sorted.Count; i++)
            {
                Body a = sorted[i];
                for (int j = i + 1; j < sorted.Count && sorted[j].m_minX <= a.m_maxX; j++)
                {
                    Body b = sorted[j];
                    if (b.m_minY <= a.m_maxY && a.m_minY <= b.m_maxY && !(a.IsStatic && b.IsStatic)
                        && !AdvGroupIgnorer.Ignores(a.m_ignorer, b.m_ignorer))
                        pairs.Add(new Body[] { a, b });
                }
            }
            return pairs;
        }
    }

    public class SelectiveSweepDetector : BroadPhaseCollisionDetector
    {
    }

    public class SweepAndPruneDetector : BroadPhaseCollisionDetector
    {
    }
}

namespace Physics2DDotNet.Solvers
{
    using Physics2DDotNet;

    /// <summary>
    /// Separating-axis contacts between convex polygons (up to two points per pair), then Iterations rounds of
    /// normal impulses (with restitution) and Coulomb friction impulses. Overlap beyond AllowedPenetration is
    /// pushed out at BiasFactor per step: with SplitImpulse through separate position-only impulses, otherwise
    /// as extra normal velocity.
    /// </summary>
    public class SequentialImpulsesSolver
    {
        private class Contact
        {
            public Body a, b;
            public Vector2 normal, ra, rb;
            public float depth, bounce, friction, massNormal, massTangent, pn, pt, pp;
        }

        private int m_iterations = 12;
        private bool m_splitImpulse = true;
        private float m_biasFactor = 0.7f;
        private float m_allowedPenetration = 0.1f;

        public int Iterations
        {
            set { m_iterations = value; }
        }

        public bool SplitImpulse
        {
            set { m_splitImpulse = value; }
        }

        public float BiasFactor
        {
            set { m_biasFactor = value; }
        }

        public float AllowedPenetration
        {
            set { m_allowedPenetration = value; }
        }

        /// <summary>
        /// Changes the bodies' step velocities and returns the pairs that touch. Contacts approaching slower than
        /// two steps of gravity don't bounce, so resting bodies stay at rest.
        /// </summary>
        internal List<Body[]> solve(List<Body[]> pairs, float dt, float gravity)
        {
            List<Body[]> touching = new List<Body[]>();
            List<Contact> contacts = new List<Contact>();
            foreach (Body[] pair in pairs)
            {
                if (collide(pair[0], pair[1], contacts, 2 * gravity * dt))
                    touching.Add(pair);
            }
            for (int i = 0; i < m_iterations; i++)
            {
                foreach (Contact c in contacts)
                    solveContact(c, dt);
            }
            return touching;
        }

        private static Vector2 velocityAt(Body body, Vector2 r, bool pseudo)
        {
            Vector2 v = pseudo ? body.m_pseudoV : body.m_v;
            float w = pseudo ? body.m_pseudoW : body.m_w;
            return v + new Vector2(-w * r.Y, w * r.X);
        }

        private static Vector2 relativeVelocity(Contact c, bool pseudo)
        {
            return velocityAt(c.b, c.rb, pseudo) - velocityAt(c.a, c.ra, pseudo);
        }

        private void solveContact(Contact c, float dt)
        {
            float bias = m_biasFactor / dt * Math.Max(0, c.depth - m_allowedPenetration);
            float vn = Vector2.Dot(relativeVelocity(c, false), c.normal);
            float target = c.bounce + (m_splitImpulse ? 0 : bias);
            float old = c.pn;
            c.pn = Math.Max(old + (target - vn) * c.massNormal, 0);
            applyImpulse(c, c.normal * (c.pn - old), false);

            Vector2 tangent = new Vector2(-c.normal.Y, c.normal.X);
            float vt = Vector2.Dot(relativeVelocity(c, false), tangent);
            float maxFriction = c.friction * c.pn;
            old = c.pt;
            c.pt = Math.Clamp(old - vt * c.massTangent, -maxFriction, maxFriction);
            applyImpulse(c, tangent * (c.pt - old), false);

            if (m_splitImpulse)
            {
                float vp = Vector2.Dot(relativeVelocity(c, true), c.normal);
                old = c.pp;
                c.pp = Math.Max(old + (bias - vp) * c.massNormal, 0);
                applyImpulse(c, c.normal * (c.pp - old), true);
            }
        }

        private static void applyImpulse(Contact c, Vector2 impulse, bool pseudo)
        {
            if (pseudo)
            {
                c.a.applyPseudoImpulse(-impulse, c.ra);
                c.b.applyPseudoImpulse(impulse, c.rb);
            }
            else
            {
                c.a.applyImpulse(-impulse, c.ra);
                c.b.applyImpulse(impulse, c.rb);
            }
        }

        private static Vector2 edgeNormal(Vector2[] poly, int i)
        {
            Vector2 e = poly[(i + 1) % poly.Length] - poly[i];
            return Vector2.Normalize(new Vector2(e.Y, -e.X));
        }

        /// <summary>
        /// The edge of p1 along whose outward normal p2 lies farthest out; negative when they overlap.
        /// </summary>
        private static float maxSeparation(Vector2[] p1, Vector2[] p2, out int edge)
        {
            float best = float.MinValue;
            edge = 0;
            for (int i = 0; i < p1.Length; i++)
            {
                if (Vector2.DistanceSquared(p1[i], p1[(i + 1) % p1.Length]) < 1e-10f)
                    continue;
                Vector2 n = edgeNormal(p1, i);
                float min = float.MaxValue;
                foreach (Vector2 v in p2)
                    min = Math.Min(min, Vector2.Dot(n, v - p1[i]));
                if (min > best)
                {
                    best = min;
                    edge = i;
                }
            }
            return best;
        }

        private bool collide(Body a, Body b, List<Contact> contacts, float restingSpeed)
        {
            int edgeA, edgeB;
            float sepA = maxSeparation(a.m_world, b.m_world, out edgeA);
            if (sepA > 0)
                return false;
            float sepB = maxSeparation(b.m_world, a.m_world, out edgeB);
            if (sepB > 0)
                return false;
            bool flip = sepB > 0.98f * sepA + 0.001f;
            Vector2[] reference = flip ? b.m_world : a.m_world;
            Vector2[] incident = flip ? a.m_world : b.m_world;
            int edge = flip ? edgeB : edgeA;
            Vector2 n = edgeNormal(reference, edge);

            int inc = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incident.Length; i++)
            {
                if (Vector2.DistanceSquared(incident[i], incident[(i + 1) % incident.Length]) < 1e-10f)
                    continue;
                float d = Vector2.Dot(n, edgeNormal(incident, i));
                if (d < minDot)
                {
                    minDot = d;
                    inc = i;
                }
            }
            Vector2 r1 = reference[edge], r2 = reference[(edge + 1) % reference.Length];
            Vector2 t = Vector2.Normalize(r2 - r1);
            Vector2 v1 = incident[inc], v2 = incident[(inc + 1) % incident.Length];
            if (!clip(ref v1, ref v2, -t, -Vector2.Dot(t, r1)) || !clip(ref v1, ref v2, t, Vector2.Dot(t, r2)))
                return false;

            Vector2 normal = flip ? -n : n;
            bool any = false;
            foreach (Vector2 p in new Vector2[] { v1, v2 })
            {
                float separation = Vector2.Dot(n, p - r1);
                if (separation > 0)
                    continue;
                any = true;
                Contact c = new Contact();
                c.a = a;
                c.b = b;
                c.normal = normal;
                c.depth = -separation;
                c.ra = p - a.m_pos;
                c.rb = p - b.m_pos;
                float rnA = PolygonMath.Cross(c.ra, normal), rnB = PolygonMath.Cross(c.rb, normal);
                c.massNormal = 1 / (a.m_invMass + b.m_invMass + a.m_invInertia * rnA * rnA + b.m_invInertia * rnB * rnB);
                Vector2 tangent = new Vector2(-normal.Y, normal.X);
                float rtA = PolygonMath.Cross(c.ra, tangent), rtB = PolygonMath.Cross(c.rb, tangent);
                c.massTangent = 1 / (a.m_invMass + b.m_invMass + a.m_invInertia * rtA * rtA + b.m_invInertia * rtB * rtB);
                c.friction = (float)Math.Sqrt(a.m_coefficients.m_friction * b.m_coefficients.m_friction);
                float approach = Vector2.Dot(relativeVelocity(c, false), normal);
                c.bounce = approach < -restingSpeed ? -Math.Max(a.m_coefficients.m_restitution, b.m_coefficients.m_restitution) * approach : 0;
                contacts.Add(c);
            }
            return any;
        }

        /// <summary>
        /// Keeps the part of segment v1-v2 where dot(normal, p) &lt;= offset; false if nothing is left.
        /// </summary>
        private static bool clip(ref Vector2 v1, ref Vector2 v2, Vector2 normal, float offset)
        {
            float d1 = Vector2.Dot(normal, v1) - offset;
            float d2 = Vector2.Dot(normal, v2) - offset;
            if (d1 > 0 && d2 > 0)
                return false;
            if (d1 > 0)
                v1 = v1 + (v2 - v1) * (d1 / (d1 - d2));
            else if (d2 > 0)
                v2 = v2 + (v1 - v2) * (d2 / (d2 - d1));
            return true;
        }
    }
}

namespace Physics2DDotNet.Loggers
{
    /// <summary>
    /// Xenoflight only imports this namespace (no logger is used); this empty type lets that using directive compile.
    /// </summary>
    public static class LoggersNamespace
    {
    }
}
