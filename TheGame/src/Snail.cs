/*
 * Defines a snail creature on top of the shared AI creature logic. Its constructor sets a death
 * age of 600 and food and partner thresholds of 10. control runs the inherited behaviour and picks
 * a snail animation from the AI state. It then draws a debug label with the ground flag, AI state,
 * age, hunger and current movement near the snail's screen position. createChild spawns a new
 * snail between the two parents, and deleteMe returns the object to the Snail pool.
 */
using Physics2DDotNet;
using AdvanceMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PerfectGameEngine;

namespace TheGame
{
    public class Snail 
        : AiCreature
    {
       public Snail()
        {
           m_hunger = 51;
           m_deathAge = 600;
           m_hungerSpeed = 0.75F;
           m_mouthYPos = 20;
           m_mouthXPos = 50;
           m_minimumMovementToNotBeStuck = 2.0F;
           m_searchForFoodTreshold = 10.0F;
           m_searchForPartnerTreshold = 10.0F;
           m_searchDistance = 500.0F;
           m_holdBreathTime = 4;
           m_breathingPosY = -10;
           m_waitUntilPooTime = 15;
        }
 
        public override void control(float dt)
        {
            // Unlike Bird and Devo, being carried alone stops the behaviour here, whatever the
            // current movement is.
            if(!m_carried)
            {
                behaviour(dt);
            }
            
            Animation animation = m_renderable as Animation;

            if (m_aiState == AiState.EAT)
            {
                animation.setAll(5, "SnailEat", new Vector2(68, 34), 120, true);
            }
            else if (m_aiState == AiState.SEX)
            {
                animation.setAll(30, "SnailSex", new Vector2(68, 34), 120, true);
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
                animation.setAll(10, "SnailSlide", new Vector2(68, 34), 120, true);
            }
            // The label anchor is offset 25 units left of the world position and 25 units along Y
            // before conversion to screen coordinates.
            Vector2 position = View.Instance.worldToScreenCoordinate(new Vector2(m_x - 25, m_y + 25));
            // This draws every frame for every snail, showing the ground flag, state, age, hunger
            // and movement type name.
            DebugTextWriter.Instance.drawString("on ground: " + m_groundDown + "\n" + m_aiState.ToString() +
                "\nA:" + m_age + "\nH:" + m_hunger +
                "\nM:"  + m_creatureMovements[m_currentMovement].ToString() +
                "\nAI:" + m_aiState, position);
        }

        protected override void createChild()
        {
            // The child spawns at the midpoint of the snail and its partner; for example, (0, 0)
            // and (100, 20) give (50, 10).
            GameEntityFactory.Instance.createSnail((m_x + m_partner.X) / 2, (m_y + m_partner.Y) / 2);
        }

        public override void deleteMe()
        {
            base.deleteMe();
            // The base cleanup runs first, then the instance goes back to the Snail pool.
            GenericObjectPool<Snail>.Instance.freeObject(this);
        }
    }
}
