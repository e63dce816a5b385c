/*
 * Defines a bird creature on top of the shared AI creature logic. The constructor sets its tuning
 * values, and control runs the inherited behaviour before picking an animation from the AI state
 * and the current movement. decideGoal chooses what to chase, writes that point into m_targetX and
 * m_targetY, turns the current movement left or right, and starts ChangeStateTimer, which avoid
 * later reads to drop back to IDLE. The sound overrides play cues only while the bird is on
 * screen, and deleteMe hands the object back to the Bird pool.
 */
using System;
using Physics2DDotNet;
using AdvanceMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PerfectGameEngine;

namespace TheGame
{
    public class Bird
        : AiCreature
    {
        /// <summary>
        /// Target point of the current goal, filled in by decideGoal; from outside, X can be
        /// written but Y can only be read.
        /// </summary>
        float m_targetY;
        float m_targetX;

        public float TargetX
        {
            get
            {
                return m_targetX;
            }
            set
            {
                m_targetX = value;
            }
        }

        public float TargetY
        {
            get
            {
                return m_targetY;
            }
        }

        public Bird()
        {

            // A starting hunger of 51 sits above the food threshold of 20 and below the partner
            // threshold of 80, so both goals in decideGoal are open to a new bird.
            m_hunger = 51;

            // NextDouble returns a value in [0, 1), so the size falls in (0.8, 1.0]; for example,
            // 0.5 gives 0.9.
            m_size = 1.0F - (float)Helper.random.NextDouble() * 0.2f;

            m_deathAge = 1200;
            m_hungerSpeed = 0.75F;
            m_mouthYPos = -15;
            m_mouthXPos = 40;
            m_minimumMovementToNotBeStuck = 2.0F;
            m_searchForFoodTreshold = 20.0F;
            m_searchForPartnerTreshold = 80.0F;
            m_searchDistance = 3000;
            m_holdBreathTime = 4;
            m_breathingPosY = -10;
            m_waitUntilPooTime = 15;

            m_dxSampleTime = 0.5f;
        }

        public void setupSounds()
        {
        }

        public override void control(float dt)
        {
            // Behaviour runs unless the bird is both carried and in the Thrown movement; movements
            // are matched by comparing type name strings.
            if (m_creatureMovements[m_currentMovement].ToString() != typeof(Thrown).ToString() || !m_carried)
            {
                behaviour(dt);
            }

            Animation animation = m_renderable as Animation;

            // The animation is chosen again every frame: the EAT, SEX, BORN and DYING states come
            // first, then flying, jumping and falling share the fly animation, and anything else
            // walks.
            if (m_aiState == AiState.EAT)
            {
                animation.setAll(15, "BirdEat", new Vector2(100, 113), 200, true, 175);
            }
            else if (m_aiState == AiState.SEX)
            {
                animation.setAll(10, "BirdWalk", new Vector2(100, 113), 200, true, 175);
            }
            else if (m_aiState == AiState.BORN)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else if (m_aiState == AiState.DYING)
            {
                animation.setAll(15, "SmallPlopp", new Vector2(75, 75), 150, false);
            }
            else if (m_creatureMovements[m_currentMovement].ToString() == typeof(BirdFlying).ToString()
                || m_creatureMovements[m_currentMovement].ToString() == typeof(Jumping).ToString()
                || m_creatureMovements[m_currentMovement].ToString() == typeof(Falling).ToString())
            {
                animation.setAll(15, "BirdFly", new Vector2(100, 100), 200, true, 175);
            }
            else
            {
                animation.setAll(8, "BirdWalk", new Vector2(100, 113), 200, true, 175);
            }
        }

        protected override void createChild()
        {
            // The child spawns at the midpoint of the two parents; parents at (100, 0) and (300,
            // 40) give (200, 20).
            GameEntityFactory.Instance.createBird((m_x + m_partner.X) / 2, (m_y + m_partner.Y) / 2);
        }

        public override void playJumpSound()
        {
            // Cues are skipped when the renderable is off screen, so distant birds make no sound.
            if (m_renderable.isOnScreen())
            {
                m_soundBank.PlayCue("BirdFlap");
            }
        }

        public override void playHitGroundSound()
        {
            if (m_renderable.isOnScreen())
            {
                m_soundBank.PlayCue("BirdJump");
            }
        }

        public override void playEatSound()
        {
            if (m_renderable.isOnScreen())
            {
                m_soundBank.PlayCue("FilurEat");
            }
        }

        public override void playMateSound()
        {
            if (m_renderable.isOnScreen())
            {
                m_soundBank.PlayCue("BirdFlap");
            }
        }

        protected override void decideGoal(Fruit closestFruit, float fruitDistance, AiCreature closestCreature, float creatureDistance)
        {
            Bird closestBird = closestCreature as Bird;

            Player player = View.Instance.Target as Player;

            // First priority is the viewed player. If it is within 2000 units on both axes and its
            // movement name is TheGame.Fly, the bird flies toward the player's position in RANDOM
            // state for 0.5 to 1 second.
            if(player != null && Math.Abs(m_x - player.X) < 2000.0F
                    && Math.Abs(m_y - player.Y) < 2000.0F
                    && player.currentMovement() == "TheGame.Fly")
            {
                m_aiState = AiState.RANDOM;
                ChangeStateTimer = 0.5f + 0.5f * (float)Helper.random.NextDouble();
                setMovement("TheGame.BirdFlying");
                m_targetX = player.X;
                m_targetY = player.Y;
            }
            else if (m_hunger > m_searchForFoodTreshold && closestFruit != null && fruitDistance < m_searchDistance
               && m_changeDirectionCooldown <= 0)
            {
                // The fruit goal needs hunger above 20, a fruit closer than m_searchDistance
                // (3000) and an expired direction cooldown. Because this branch is tested before
                // the partner branch, a hunger of 50 with a fruit in range goes for food.
                if (closestFruit.X < m_x)
                {
                    m_creatureMovements[m_currentMovement].left();
                    m_direction = Direction.LEFT;
                }
                else
                {
                    m_creatureMovements[m_currentMovement].right();
                    m_direction = Direction.RIGHT;
                }
                // Flight is chosen when the fruit is more than 50 units above or below.
                if (Math.Abs(m_y - closestFruit.Y) > 50.0F)
                {
                    setMovement("TheGame.BirdFlying");
                }
                else
                {
                    setMovement("TheGame.WalkingOnGround");
                }
                m_targetX = closestFruit.X;
                m_targetY = closestFruit.Y;
                // The 0.5 second cooldown keeps the fruit and partner branches from turning the
                // bird again until it runs out.
                ChangeDirectionCooldown = 0.5f;
                m_aiState = AiState.FOOD;
                ChangeStateTimer = 0.5f + 0.5f * (float)Helper.random.NextDouble();
            }
            else if (m_hunger < m_searchForPartnerTreshold && m_age > 10 && closestBird != null && closestBird.m_aiState != AiState.SEX && creatureDistance < m_searchDistance
               && m_changeDirectionCooldown <= 0)
            {
                // The partner goal needs hunger below 80, an age over 10, and a closest creature
                // that is a Bird not already in SEX and within search distance. It uses the same
                // 50-unit vertical rule to choose flying or walking.
                if (closestCreature.X < m_x)
                {
                    m_creatureMovements[m_currentMovement].left();
                    m_direction = Direction.LEFT;
                }
                else
                {
                    m_creatureMovements[m_currentMovement].right();
                    m_direction = Direction.RIGHT;
                }
                if (Math.Abs(m_y - closestBird.Y) > 50.0F)
                {
                    setMovement("TheGame.BirdFlying");
                }
                else
                {
                    setMovement("TheGame.WalkingOnGround");
                }
                m_targetX = closestBird.X;
                m_targetY = closestBird.Y;

                ChangeDirectionCooldown = 0.5f;
                m_aiState = AiState.PARTNER;
                ChangeStateTimer = 0.5f + 0.5f * (float)Helper.random.NextDouble();
            }
            else
            {
                // Next(0, 2) returns only 0 or 1, so one of the two turns always runs. The wander
                // then lasts 3 to 6 seconds, longer than the 0.5 to 1 second of the goal branches.
                int direction = Helper.random.Next(0, 2);

                if (direction == 0)
                {
                    m_creatureMovements[m_currentMovement].left();
                    m_direction = Direction.LEFT;
                }
                else if (direction == 1)
                {
                    m_creatureMovements[m_currentMovement].right();
                    m_direction = Direction.RIGHT;
                }
                m_aiState = AiState.RANDOM;
                ChangeStateTimer = 3.0f + 3.0f * (float)Helper.random.NextDouble();
            }
        }

        protected override void avoid()
        {
            // Avoiding always switches to flight, and the state falls back to IDLE only once
            // ChangeStateTimer has run out.
            setMovement("TheGame.BirdFlying");

            if (ChangeStateTimer <= 0)
            {
                m_aiState = AiState.IDLE;
            }
        }

        public override void deleteMe()
        {
            base.deleteMe();
            // The base cleanup runs first, then the instance goes back to the Bird pool for reuse.
            GenericObjectPool<Bird>.Instance.freeObject(this);
        }
    }
}
