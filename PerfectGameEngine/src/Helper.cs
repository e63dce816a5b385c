/*
 * Static helpers for physics bodies and distances, plus one shared random generator.
 */
using System;
using Physics2DDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PerfectGameEngine
{
    public class Helper
    {
        /// <summary>
        /// Seeded from the current millisecond, so there are at most 1000 different starting
        /// sequences.
        /// </summary>
        public static Random random = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// Each axis is clamped separately, so the combined speed can exceed maxSpeed. For example,
        /// (700, 700) stays as it is, with a magnitude of about 990.
        /// </summary>
        public static void clampSpeed(Body body, float maxSpeed)
        {
            if (body.State.Velocity.Linear.X > maxSpeed)
            {
                body.State.Velocity.Linear.X = maxSpeed;
            }
            if (body.State.Velocity.Linear.X < -maxSpeed)
            {
                body.State.Velocity.Linear.X = -maxSpeed;
            }
            if (body.State.Velocity.Linear.Y > maxSpeed)
            {
                body.State.Velocity.Linear.Y = maxSpeed;
            }
            if (body.State.Velocity.Linear.Y < -maxSpeed)
            {
                body.State.Velocity.Linear.Y = -maxSpeed;
            }
        }

        /// <summary>
        /// Compares squared values, so no square root is needed. The test is strict, so points
        /// exactly distance apart return false.
        /// </summary>
        public static bool withinDistance(Vector2 position1, Vector2 position2, float distance)
        {
            return (Math.Pow(position1.X - position2.X, 2) + Math.Pow(position1.Y - position2.Y, 2) < (distance * distance));
        }

        public static float getSquaredDistance(Vector2 position1, Vector2 position2)
        {
            return (float)(Math.Pow(position1.X - position2.X, 2) + Math.Pow(position1.Y - position2.Y, 2));
        }

        /// <summary>
        /// Clears forces as well as linear and angular velocity and acceleration, leaving the body
        /// at rest where it is.
        /// </summary>
        public static void clearAll(Body body)
        {
            body.ClearForces();
            body.State.Velocity.Linear.X = 0;
            body.State.Velocity.Linear.Y = 0;
            body.State.Velocity.Angular = 0;

            body.State.Acceleration.Linear.X = 0;
            body.State.Acceleration.Linear.Y = 0;
            body.State.Acceleration.Angular = 0;
        }
    }
}
