/*
 * Defines a slow, long-lived creature. Its constructor gives it zero hunger, zero hunger speed,
 * zero food and partner thresholds, a death age of 6000 * 60 = 360000 and a breath hold of 120.
 * control runs the inherited behaviour and then sets the animation each frame from the AI state.
 */
using AdvanceMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Physics2DDotNet;
using PerfectGameEngine;

namespace TheGame
{
    public class Devo 
        : AiCreature
    {
        public Devo()
        {
            m_hunger = 0.0F;
            m_deathAge = 6000 * 60;
            m_hungerSpeed = 0.0F;
            m_mouthYPos = 15;
            m_minimumMovementToNotBeStuck = 2.0f;
            m_searchForFoodTreshold = 0.0F;
            m_searchForPartnerTreshold = 0.0F;
            m_searchDistance = 500.0F;
            m_holdBreathTime = 120.0F;
            m_breathingPosY = 40;
            m_waitUntilPooTime = 60;
        }

        public override void control(float dt)
        {
            // Behaviour is skipped only when the Devo is carried while its current movement's type
            // name matches Thrown.
            if(m_creatureMovements[m_currentMovement].ToString() != typeof(Thrown).ToString() || !m_carried)
            {
                behaviour(dt);
            }

            Animation animation = m_renderable as Animation;

            // EAT and SEX reuse the walk strip with a first argument of 10, while the default
            // branch passes 20.
            if (m_aiState == AiState.EAT)
            {
                animation.setAll(10, "DevoWalk", new Vector2(200, 120), 400, true, 239);
            }
            else if (m_aiState == AiState.SEX)
            {
                animation.setAll(10, "DevoWalk", new Vector2(200, 120), 400, true, 239);
            }
            else if (m_aiState == AiState.BORN)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else if (m_aiState == AiState.DYING)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else
            {
                animation.setAll(20, "DevoWalk", new Vector2(200, 120), 400, true, 239);
            }
        }
    }
}
