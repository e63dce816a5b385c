/*
 * Elk is a creature that sets its tuning values in the constructor and picks an animation every
 * frame in control from its AI state and current movement. control runs behaviour first, so the
 * animation reflects the state just decided. createChild spawns a calf through the factory, and
 * deleteMe returns the instance to the Elk pool.
 */
using Physics2DDotNet;
using AdvanceMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// Large creature. It needs at least 30 units of movement to count as not stuck, and it
    /// searches up to 2000 units away for food and partners.
    /// </summary>
    public class Elk 
        : AiCreature
    {
        public Elk()
        {
            m_hunger = 80;
            // 1000 * 60 gives a death age of 60000.
            m_deathAge = 1000 * 60;
            // 50 / 100.0f, so hunger rises by 0.5 per second.
            m_hungerSpeed = 50 / 100.0f;
            m_mouthYPos = -35;
            m_mouthXPos = 40;
            m_minimumMovementToNotBeStuck = 30;
            m_searchForFoodTreshold = 8.0f;
            m_searchForPartnerTreshold = 8.0f;
            m_searchDistance = 2000.0f;
            m_holdBreathTime = 10.0F;
            m_breathingPosY = -10;
            m_waitUntilPooTime = 10;

            m_dxSampleTime = 0.5f;
        }

        public override void control(float dt)
        {
            // The AI is skipped only while the elk is both carried and in the Thrown movement.
            if (m_creatureMovements[m_currentMovement].ToString() != typeof(Thrown).ToString() || !m_carried)
            {
                behaviour(dt);
            }

            // The renderable must be an Animation, because the as cast gives null otherwise.
            Animation animation = m_renderable as Animation;

            // State checks come before the movement check, so eating, mating, birth and dying
            // override the jump pose.
            if (m_aiState == AiState.EAT)
            {
                animation.setAll(7, "ElkEat", new Vector2(100, 165), 200, true, 218);
            }
            else if(m_aiState == AiState.SEX)
            {
                animation.setAll(15, "ElkIdle", new Vector2(100, 165), 200, true,218);        
            }
            else if (m_aiState == AiState.BORN)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else if (m_aiState == AiState.DYING)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else if (m_creatureMovements[m_currentMovement].ToString() == typeof(Jumping).ToString())
            {
                animation.setAll(15, "ElkWalk", new Vector2(100, 155), 200, true, 218);
                // Frame is forced to 21 after setAll on every frame, so a jumping elk holds one
                // still pose of the walk sheet.
                animation.Frame = 21;
            }
            else
            {
                animation.setAll(15, "ElkWalk", new Vector2(100, 155), 200, true, 218);
            }
        }

        /// <summary>
        /// The calf appears at the midpoint between the two parents.
        /// </summary>
        protected override void createChild()
        {
            GameEntityFactory.Instance.createElk((m_x + m_partner.X) / 2, (m_y + m_partner.Y) / 2);
        }

        public override void deleteMe()
        {
            // The base removal runs first, and only then is the instance freed for the factory to
            // reuse.
            base.deleteMe();
            GenericObjectPool<Elk>.Instance.freeObject(this);
        }
    }
}
