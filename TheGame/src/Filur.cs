/*
 * Defines one kind of AI creature and how it looks, sounds, breeds and is recycled. resetData sets
 * its starting hunger and a random size. control runs the shared AI behaviour unless the creature
 * is being carried while thrown, then picks an animation from the current AI state. deleteMe runs
 * the base cleanup and then hands the instance back to a shared object pool.
 */
using AdvanceMath.Geometry2D;
using AdvanceMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PerfectGameEngine;
using Physics2DDotNet;

namespace TheGame
{
    //////////////////////////////////////////////////
    /// A filur
    //////////////////////////////////////////////////
    public class Filur : AiCreature
    {
        /////////////////////////////////////
        // Filur constructor
        ///////////////////////////////////// 
        public Filur()
        {
            // The constructor takes its starting values from resetData, so construction and a
            // later reset give the same hunger and size rules.
            resetData();
        }
        /////////////////////////////////////
        // Filur destructor
        ///////////////////////////////////// 
        ~Filur()
        {
        }
        /////////////////////////////////////
        // Reset data
        ///////////////////////////////////// 
        public override void resetData()
        {
            base.resetData();
            m_hunger = 50f;
            // NextDouble returns a value in [0, 1), so the size falls in (0.8, 1]; for example, a
            // draw of 0.5 gives 1 - 0.1 = 0.9.
            m_size = 1f - (float)Helper.random.NextDouble() * 0.2f;
        }
        /////////////////////////////////////
        // Control
        ///////////////////////////////////// 
        public override void control(float dt)
        {
            // do we walk
            if (!(m_creatureMovements[m_currentMovement].ToString() == "TheGame.Thrown" && m_carried == true))
            {
                // Behaviour is skipped only while both hold: the current movement's string form is
                // "TheGame.Thrown" and the carried flag is set.
                behaviour(dt);
            }

            // set animation
            Animation animation = m_renderable as Animation;
           
            // The animation is set again on every control call; BORN and DYING pass identical
            // arguments.
            if (m_aiState == AiState.EAT)
            {
                animation.setAll(10f, "PartyHatEat", new Vector2(40f, 140f), 80, true);
            }
            else if (m_aiState == AiState.SEX)
            {
                animation.setAll(10f, "PartyHatKiss", new Vector2(25f, 53f), 40, true);
            }
            else if (m_aiState == AiState.BORN)
            {
                animation.setAll(15f, "SmallPlopp", new Vector2(75f, 75f), 150, false);
            }
            else if (m_aiState == AiState.DYING)
            {
                animation.setAll(15f, "SmallPlopp", new Vector2(75f, 75f), 150, false);
            }
            else
            {
                animation.setAll(40f, "PartyHatWalk", new Vector2(25f, 57f), 40, true);
            }
            
            
        }
        /////////////////////////////////////
        // Create child
        ///////////////////////////////////// 
        protected override void createChild()
        {
            // The child spawns at the midpoint between the two parents; with m_x 100 and partner X
            // 200 it lands at 150.
            GameEntityFactory.Instance.createFilur((m_x + m_partner.X) / 2f,(m_y + m_partner.Y) / 2f);
        }
        /////////////////////////////////////
        // Play jump sound
        ///////////////////////////////////// 
        public override void playJumpSound()
        {
         
        }
        /////////////////////////////////////
        // Play eat sound
        ///////////////////////////////////// 
        public override void playEatSound()
        {
            // The cue plays only while the renderable is on screen.
            if (m_renderable.isOnScreen())
            {
                m_soundBank.PlayCue("FilurEat");
            }
        }
        /////////////////////////////////////
        // Play mate sound
        ///////////////////////////////////// 
        public override void playMateSound()
        {
            if (m_renderable.isOnScreen())
            {
                m_soundBank.PlayCue("FilurKiss");
            }
        }
        /////////////////////////////////////
        // Delete me
        ///////////////////////////////////// 
        public override void deleteMe()
        {
            base.deleteMe();

            // After this call the instance belongs to the pool for reuse, so callers must stop
            // using it.
            GenericObjectPool<Filur>.Instance.freeObject(this);
        }
    }
}
