// Replaces AdvanceMath (the maths library of Physics2D.Net) for this project: only the vector, matrix and line
// members that the engine, TheGame and Xenoflight call. No MathHelper here: Fly.cs must get XNA's.
using System;

namespace AdvanceMath
{
    public struct Vector2D
    {
        public float X;
        public float Y;

        public Vector2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Magnitude
        {
            get { return (float)Math.Sqrt(X * X + Y * Y); }
        }

        /// <summary>
        /// Turns the vector to the given atan2 angle (+Y is down on screen) and keeps its length.
        /// </summary>
        public float Angle
        {
            set
            {
                float length = Magnitude;
                X = length * (float)Math.Cos(value);
                Y = length * (float)Math.Sin(value);
            }
        }
    }

    /// <summary>
    /// Affine 2D transform: a 2x2 rotation part and a translation column.
    /// </summary>
    public struct Matrix2x3
    {
        internal float m00, m01, m02, m10, m11, m12;

        public static Vector2D operator *(Matrix2x3 m, Vector2D v)
        {
            return new Vector2D(m.m00 * v.X + m.m01 * v.Y + m.m02, m.m10 * v.X + m.m11 * v.Y + m.m12);
        }
    }
}

namespace AdvanceMath.Geometry2D
{
    /// <summary>
    /// The line of points p with dot(normal, p) = d. For a fluid, the side where dot(normal, p) is less than d is
    /// the inside: Line(0, -1, -level) is the surface y = level with the water below it (+Y down).
    /// </summary>
    public struct Line
    {
        internal float m_nx, m_ny, m_d;

        public Line(float nX, float nY, float d)
        {
            m_nx = nX;
            m_ny = nY;
            m_d = d;
        }
    }
}

namespace Physics2DDotNet.Math2D
{
    using AdvanceMath;

    /// <summary>
    /// Angular and linear parts of a position, velocity or acceleration.
    /// </summary>
    public struct ALVector2D
    {
        public float Angular;
        public Vector2D Linear;

        public ALVector2D(float angular, float x, float y)
        {
            Angular = angular;
            Linear = new Vector2D(x, y);
        }
    }
}
