/*
 * Takes the player out of collisions for three seconds while the camera is centered on the tower
 * top. It then puts the player at the tower top, makes it collidable again and hands over to the
 * "TheGame.Plopp" movement. enter must run before update, because it sets the timer and turns
 * collisions off.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;
using PerfectGameEngine;
using AdvanceMath;
using AdvanceMath.Geometry2D;
using Physics2DDotNet;
using Physics2DDotNet.Shapes;

namespace TheGame
{
    public class TeleportHomeWhenFlooded : CreatureMovement
    {
        #region Members

        /// <summary>
        /// Seconds left: set to 3 by enter and counted down by update.
        /// </summary>
        private float m_timer = 0;

        #endregion

        #region Constructor

        public TeleportHomeWhenFlooded(Player player) : base(player)
        {
            
        }

        #endregion

        #region Methods

        public override void enter()
        {
            m_timer = 3;
            Player player = m_owner as Player;
            player.TheBody.IsCollidable = false;

            View.Instance.centerViewOn(Tower.Instance.getTopPoint().X, Tower.Instance.getTopPoint().Y);
            View.Instance.setCenterPoint(0.5f, 0.5f, false);
        }

        public override void update(float dt)
        {
            // Re-applied every frame, so the view stays centered while the timer runs.
            View.Instance.setCenterPoint(0.5f, 0.5f, false);
            m_timer -= dt;
            // At 60 frames per second, this branch is first reached after about 180 updates.
            if (m_timer <= 0)
            {
                Player player = m_owner as Player;
                player.TheBody.IsCollidable = true;
                player.TheBody.State.Position.Linear.X = Tower.Instance.getTopPoint().X;
                player.TheBody.State.Position.Linear.Y = Tower.Instance.getTopPoint().Y;
                ChangeToThisMovement = "TheGame.Plopp";
            }
        }

        #endregion

    }
}
