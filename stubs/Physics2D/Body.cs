// Replaces Physics2D.Net (Physics2DDotNet) for this project: bodies, their state, mass, coefficients and lifetime,
// polygon shapes with point tests, group ignorers and the event argument types. Only members the repository calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Numerics;
using AdvanceMath;
using Physics2DDotNet.Collections;
using Physics2DDotNet.Ignorers;
using Physics2DDotNet.Math2D;

namespace Physics2DDotNet
{
    /// <summary>
    /// Callers write these fields directly; the engine goes on from the values it finds at each step.
    /// Acceleration is an extra acceleration added at every step; the engine itself never writes it.
    /// </summary>
    public class PhysicsState
    {
        public ALVector2D Position;
        public ALVector2D Velocity;
        public ALVector2D Acceleration;
    }

    /// <summary>
    /// Infinite mass makes a body static: it never moves and static pairs are never tested.
    /// </summary>
    public class MassInfo
    {
        private float m_mass;
        internal float m_inertia;

        public MassInfo(float mass, float momentOfInertia)
        {
            m_mass = mass;
            m_inertia = momentOfInertia;
        }

        public float Mass
        {
            get { return m_mass; }
        }
    }

    /// <summary>
    /// A pair uses the larger restitution and the geometric mean of the two (dynamic) frictions.
    /// </summary>
    public class Coefficients
    {
        internal float m_restitution;
        internal float m_friction;

        public Coefficients(float restitution, float friction)
        {
            m_restitution = restitution;
            m_friction = friction;
        }

        /// <summary>
        /// The solver has one friction law: the dynamic friction is used, the static one is accepted only.
        /// </summary>
        public Coefficients(float restitution, float staticFriction, float dynamicFriction)
            : this(restitution, dynamicFriction)
        {
        }
    }

    /// <summary>
    /// Immortal until IsExpired is set; the engine then drops the body or logic at its next Update.
    /// </summary>
    public class Lifespan
    {
        private volatile bool m_isExpired;

        public bool IsExpired
        {
            get { return m_isExpired; }
            set { m_isExpired = value; }
        }
    }

    public struct IntersectionInfo
    {
    }

    public class CollisionEventArgs : EventArgs
    {
        private Body m_other;

        internal CollisionEventArgs(Body other)
        {
            m_other = other;
        }

        public Body Other
        {
            get { return m_other; }
        }
    }

    public class RemovedEventArgs : EventArgs
    {
    }

    public class CollectionEventArgs<T> : EventArgs
    {
        private ReadOnlyCollection<T> m_collection;

        internal CollectionEventArgs(List<T> items)
        {
            m_collection = items.AsReadOnly();
        }

        public ReadOnlyCollection<T> Collection
        {
            get { return m_collection; }
        }
    }

    /// <summary>
    /// No joints are ever created; the type exists for the JointsAdded/JointsRemoved events.
    /// </summary>
    public abstract class Joint
    {
    }

    /// <summary>
    /// Transforms computed from the body's current State.Position when read.
    /// </summary>
    public class Matrices
    {
        private Body m_body;

        internal Matrices(Body body)
        {
            m_body = body;
        }

        /// <summary>
        /// World to body space: the inverse of the translation by Position.Linear and rotation by Position.Angular.
        /// </summary>
        public Matrix2x3 ToBody
        {
            get
            {
                ALVector2D p = m_body.State.Position;
                float c = (float)Math.Cos(p.Angular);
                float s = (float)Math.Sin(p.Angular);
                Matrix2x3 m = new Matrix2x3();
                m.m00 = c; m.m01 = s; m.m02 = -(c * p.Linear.X + s * p.Linear.Y);
                m.m10 = -s; m.m11 = c; m.m12 = s * p.Linear.X - c * p.Linear.Y;
                return m;
            }
        }
    }

    /// <summary>
    /// A polygon in body space. Vertices may come in either winding; they are stored with positive signed area,
    /// and repeated points are dropped. Collisions treat the polygon as convex.
    /// </summary>
    public abstract class Shape
    {
        internal Vector2[] m_vertices;
        internal float m_area;

        internal Shape(Vector2D[] vertexes)
        {
            List<Vector2> points = new List<Vector2>();
            foreach (Vector2D v in vertexes)
            {
                Vector2 p = new Vector2(v.X, v.Y);
                if (points.Count == 0 || Vector2.DistanceSquared(points[points.Count - 1], p) > 1e-8f)
                    points.Add(p);
            }
            if (points.Count > 1 && Vector2.DistanceSquared(points[0], points[points.Count - 1]) <= 1e-8f)
                points.RemoveAt(points.Count - 1);
            m_area = PolygonMath.Area(points);
            if (m_area < 0)
            {
                points.Reverse();
                m_area = -m_area;
            }
            m_vertices = points.ToArray();
        }

        public bool CanGetIntersection
        {
            get { return true; }
        }

        /// <summary>
        /// Point-in-polygon test (crossing number) for a point in body space.
        /// </summary>
        public bool TryGetIntersection(Vector2D point, out IntersectionInfo info)
        {
            info = new IntersectionInfo();
            bool inside = false;
            for (int i = 0, j = m_vertices.Length - 1; i < m_vertices.Length; j = i++)
            {
                Vector2 a = m_vertices[i];
                Vector2 b = m_vertices[j];
                if ((a.Y > point.Y) != (b.Y > point.Y)
                    && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }
    }

    public class Body
    {
        private PhysicsState m_state;
        private MassInfo m_massInfo;
        private Lifespan m_lifetime;
        private Matrices m_matrices;
        private volatile Shape m_shape;
        private readonly object m_forceLock = new object();
        private Vector2 m_force;

        internal Coefficients m_coefficients;
        internal float m_invMass;
        internal float m_invInertia;
        internal volatile bool m_isCollidable = true;
        internal volatile bool m_ignoresGravity;
        internal AdvGroupIgnorer m_ignorer;

        // Per-step data, used by the physics thread only.
        internal Vector2[] m_world;
        internal float m_minX, m_maxX, m_minY, m_maxY;
        internal Vector2 m_pos, m_v, m_v0, m_stepForce, m_pseudoV;
        internal float m_angle, m_w, m_w0, m_stepTorque, m_pseudoW;

        public Body(PhysicsState state, Shape shape, MassInfo massInfo, Coefficients coefficients, Lifespan lifetime)
        {
            m_state = state;
            m_shape = shape;
            m_massInfo = massInfo;
            m_coefficients = coefficients;
            m_lifetime = lifetime;
            m_matrices = new Matrices(this);
            m_invMass = float.IsPositiveInfinity(massInfo.Mass) ? 0 : 1 / massInfo.Mass;
            m_invInertia = float.IsPositiveInfinity(massInfo.m_inertia) || m_invMass == 0 ? 0 : 1 / massInfo.m_inertia;
        }

        public event EventHandler<CollisionEventArgs> Collided;
        public event EventHandler<RemovedEventArgs> Removed;

        public PhysicsState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// May be replaced after the body was added; the next step uses the new shape.
        /// </summary>
        public Shape Shape
        {
            get { return m_shape; }
            set { m_shape = value; }
        }

        public MassInfo Mass
        {
            get { return m_massInfo; }
        }

        public Lifespan Lifetime
        {
            get { return m_lifetime; }
        }

        public Matrices Matrices
        {
            get { return m_matrices; }
        }

        /// <summary>
        /// When false the body takes part in no contact and raises no Collided event.
        /// </summary>
        public bool IsCollidable
        {
            get { return m_isCollidable; }
            set { m_isCollidable = value; }
        }

        public bool IgnoresGravity
        {
            set { m_ignoresGravity = value; }
        }

        public AdvGroupIgnorer CollisionIgnorer
        {
            set { m_ignorer = value; }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Acts during the next physics step, then is cleared.
        /// </summary>
        public void ApplyForce(Vector2D force)
        {
            lock (m_forceLock)
            {
                m_force += new Vector2(force.X, force.Y);
            }
        }

        /// <summary>
        /// Changes the velocity at once by impulse / mass.
        /// </summary>
        public void ApplyImpulse(Vector2D impulse)
        {
            m_state.Velocity.Linear.X += impulse.X * m_invMass;
            m_state.Velocity.Linear.Y += impulse.Y * m_invMass;
        }

        public void ClearForces()
        {
            lock (m_forceLock)
            {
                m_force = Vector2.Zero;
            }
        }

        internal bool IsStatic
        {
            get { return m_invMass == 0; }
        }

        /// <summary>
        /// Takes the state written by callers and the forces applied since the last step, and places the shape in
        /// the world.
        /// </summary>
        internal void beginStep()
        {
            m_pos = new Vector2(m_state.Position.Linear.X, m_state.Position.Linear.Y);
            m_angle = m_state.Position.Angular;
            m_v0 = m_v = new Vector2(m_state.Velocity.Linear.X, m_state.Velocity.Linear.Y);
            m_w0 = m_w = m_state.Velocity.Angular;
            m_pseudoV = Vector2.Zero;
            m_pseudoW = 0;
            m_stepTorque = 0;
            lock (m_forceLock)
            {
                m_stepForce = m_force;
                m_force = Vector2.Zero;
            }
            Vector2[] local = m_shape.m_vertices;
            m_world = new Vector2[local.Length];
            float c = (float)Math.Cos(m_angle), s = (float)Math.Sin(m_angle);
            m_minX = m_minY = float.MaxValue;
            m_maxX = m_maxY = float.MinValue;
            for (int i = 0; i < local.Length; i++)
            {
                Vector2 w = m_pos + new Vector2(c * local[i].X - s * local[i].Y, s * local[i].X + c * local[i].Y);
                m_world[i] = w;
                m_minX = Math.Min(m_minX, w.X); m_maxX = Math.Max(m_maxX, w.X);
                m_minY = Math.Min(m_minY, w.Y); m_maxY = Math.Max(m_maxY, w.Y);
            }
        }

        internal void applyImpulse(Vector2 impulse, Vector2 r)
        {
            m_v += impulse * m_invMass;
            m_w += m_invInertia * PolygonMath.Cross(r, impulse);
        }

        internal void applyPseudoImpulse(Vector2 impulse, Vector2 r)
        {
            m_pseudoV += impulse * m_invMass;
            m_pseudoW += m_invInertia * PolygonMath.Cross(r, impulse);
        }

        /// <summary>
        /// Moves the body and writes back the velocity change, so values callers wrote meanwhile are kept.
        /// </summary>
        internal void endStep(float dt)
        {
            m_state.Velocity.Linear.X += m_v.X - m_v0.X;
            m_state.Velocity.Linear.Y += m_v.Y - m_v0.Y;
            m_state.Velocity.Angular += m_w - m_w0;
            m_state.Position.Linear.X += (m_v.X + m_pseudoV.X) * dt;
            m_state.Position.Linear.Y += (m_v.Y + m_pseudoV.Y) * dt;
            m_state.Position.Angular += (m_w + m_pseudoW) * dt;
        }

        internal void onCollided(Body other)
        {
            EventHandler<CollisionEventArgs> handler = Collided;
            if (handler != null)
                handler(this, new CollisionEventArgs(other));
        }

        internal void onRemoved()
        {
            EventHandler<RemovedEventArgs> handler = Removed;
            if (handler != null)
                handler(this, new RemovedEventArgs());
        }
    }

    internal static class PolygonMath
    {
        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        public static float Area(IList<Vector2> points)
        {
            float sum = 0;
            for (int i = 0; i < points.Count; i++)
                sum += Cross(points[i], points[(i + 1) % points.Count]);
            return sum / 2;
        }

        /// <summary>
        /// The part of a polygon on the side dot(normal, p) &lt;= d, with its area and centroid.
        /// </summary>
        public static float ClipArea(Vector2[] polygon, Vector2 normal, float d, out Vector2 centroid)
        {
            List<Vector2> kept = new List<Vector2>();
            for (int i = 0; i < polygon.Length; i++)
            {
                Vector2 a = polygon[i];
                Vector2 b = polygon[(i + 1) % polygon.Length];
                float da = Vector2.Dot(normal, a) - d;
                float db = Vector2.Dot(normal, b) - d;
                if (da <= 0)
                    kept.Add(a);
                if ((da < 0 && db > 0) || (da > 0 && db < 0))
                    kept.Add(a + (b - a) * (da / (da - db)));
            }
            centroid = Vector2.Zero;
            float area = 0;
            for (int i = 0; i < kept.Count; i++)
            {
                Vector2 a = kept[i];
                Vector2 b = kept[(i + 1) % kept.Count];
                float cross = Cross(a, b);
                area += cross / 2;
                centroid += (a + b) * cross / 6;
            }
            if (area > 1e-6f)
                centroid /= area;
            return area;
        }
    }
}

namespace Physics2DDotNet.Shapes
{
    using Physics2DDotNet;

    public class PolygonShape : Shape
    {
        /// <summary>
        /// The grid spacing is accepted only: point tests and contacts are exact on the polygon.
        /// </summary>
        public PolygonShape(Vector2D[] vertexes, float gridSpacing)
            : base(vertexes)
        {
        }
    }

    public class Polygon : Shape
    {
        public Polygon(Vector2D[] vertexes, float gridSpacing)
            : base(vertexes)
        {
        }

        /// <summary>
        /// Rectangle centred on the origin. Mind the order: height first, then width (Xenoflight's ship box
        /// CreateRectangle(1, 2) is 2 wide and 1 high).
        /// </summary>
        public static Vector2D[] CreateRectangle(float height, float width)
        {
            return VertexHelper.CreateRectangle(width, height);
        }
    }

    public static class VertexHelper
    {
        /// <summary>
        /// Rectangle centred on the origin: width along X, height along Y.
        /// </summary>
        public static Vector2D[] CreateRectangle(float width, float height)
        {
            float x = width / 2, y = height / 2;
            return new Vector2D[] { new Vector2D(-x, -y), new Vector2D(x, -y), new Vector2D(x, y), new Vector2D(-x, y) };
        }
    }
}

namespace Physics2DDotNet.Collections
{
    public class GroupCollection
    {
        private HashSet<int> m_groups = new HashSet<int>();

        public bool Add(int group)
        {
            return m_groups.Add(group);
        }

        internal bool Overlaps(GroupCollection other)
        {
            return m_groups.Overlaps(other.m_groups);
        }
    }
}

namespace Physics2DDotNet.Ignorers
{
    /// <summary>
    /// Two bodies don't collide when either one's IgnoredGroups holds one of the other's Groups. A body without
    /// an ignorer is in no group and ignores nothing.
    /// </summary>
    public class AdvGroupIgnorer
    {
        private GroupCollection m_groups = new GroupCollection();
        private GroupCollection m_ignoredGroups = new GroupCollection();

        public GroupCollection Groups
        {
            get { return m_groups; }
        }

        public GroupCollection IgnoredGroups
        {
            get { return m_ignoredGroups; }
        }

        internal static bool Ignores(AdvGroupIgnorer a, AdvGroupIgnorer b)
        {
            return a != null && b != null && (a.m_ignoredGroups.Overlaps(b.m_groups) || b.m_ignoredGroups.Overlaps(a.m_groups));
        }
    }
}
