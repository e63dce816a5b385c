/*
 * Drives a creature each tick through a state machine held in m_aiState. behaviour(dt) first runs
 * ground checking and movement, counts down the shared timers and samples horizontal displacement
 * for stuck detection. It then hands off to one handler per state, and after that applies
 * digestion, hunger, ageing and drowning, any of which can switch the creature to DYING.
 * collisionHandling is the only path from FOOD to EAT and from PARTNER to SEX, through eat and
 * mate. m_changeStateTimer is the countdown that most states set on entry and check to leave. save
 * writes fields in a fixed order that load reads back by position, and the partner is stored by
 * name and resolved in postLoad.
 */
#region Using directives

using System;
using PerfectGameEngine;
using Physics2DDotNet;
using AdvanceMath;
using Microsoft.Xna.Framework;
using System.Xml;
using SpriteSheetRuntime;

#endregion

namespace TheGame
{
    /// <summary>
    /// A creature whose actions come from an AiState machine; subclasses override decideGoal,
    /// avoid, mate and createChild to change behaviour.
    /// </summary>
    public class AiCreature : Creature
    {
        // AI state
        public enum AiState
        {
            IDLE, FOOD, EAT, PARTNER, SEX, RANDOM, DYING, BORN, AVOID
        }

        /// <summary>
        /// Starts in BORN, so behaviour holds the creature until its birth animation ends and then
        /// moves it to IDLE.
        /// </summary>
        protected AiState m_aiState = AiState.BORN;
        /// <summary>
        /// Counts down in seconds inside behaviour while it is positive, and can end slightly below
        /// zero: 0.1 with dt 0.3 becomes -0.2. States leave when it is zero or less.
        /// </summary>
        protected float m_changeStateTimer = 0f;
        /// <summary>
        /// Set on both sides by mate. It is cleared when the partner is flagged DeleteMe or through
        /// interruptSex.
        /// </summary>
        protected AiCreature m_partner = null;
        /// <summary>
        /// Holds the name read by load until postLoad turns it back into a reference.
        /// </summary>
        protected string m_savedPartnerName;
        /// <summary>
        /// Age in seconds past which behaviour puts the creature into DYING.
        /// </summary>
        protected float m_deathAge = 600.0f;

        /// <summary>
        /// Hunger gained per second. At 1, a creature starting at 0 reaches the deadly 100 after
        /// 100 seconds without eating.
        /// </summary>
        protected float m_hungerSpeed = 1f;

        protected float m_age = 0f;

        /// <summary>
        /// Vertical offset from m_y where eaten fruit is held.
        /// </summary>
        protected float m_mouthYPos = -15f;
        /// <summary>
        /// Horizontal tolerance around m_x, used both to pull fruit in while eating and to test
        /// whether a touched fruit is in front.
        /// </summary>
        protected float m_mouthXPos = 5f;
        /// <summary>
        /// Smallest absolute displacement over one sample window (0.5 s) that does not count as
        /// stuck.
        /// </summary>
        protected float m_minimumMovementToNotBeStuck = 10f;

        /// <summary>
        /// decideGoal goes looking for food only when hunger is above this value.
        /// </summary>
        protected float m_searchForFoodTreshold = 10f;
        /// <summary>
        /// decideGoal goes looking for a partner only when hunger is below this value.
        /// </summary>
        protected float m_searchForPartnerTreshold = 50f;

        /// <summary>
        /// Targets farther away than this are ignored by decideGoal.
        /// </summary>
        protected float m_searchDistance = 1500f;

        /// <summary>
        /// Seconds the creature may stay under water before it dies.
        /// </summary>
        protected float m_holdBreathTime = 4f;
        /// <summary>
        /// Added to m_y and compared with the sea level; a larger Y counts as under water.
        /// </summary>
        protected float m_breathingPosY = -10f;

        /// <summary>
        /// Base delay before an eaten fruit comes out as a seed. eating adds up to 5 random
        /// seconds, giving 15 to 20 s.
        /// </summary>
        protected float m_waitUntilPooTime = 15f;

        /// <summary>
        /// m_oldX, m_dx and m_dxTimer together measure how far the creature moved during the last
        /// sample window.
        /// </summary>
        protected float m_oldX = 0f;
        protected float m_dx = 0f;
        protected float m_dxSampleTime = 0.5f;
        protected float m_dxTimer = 0f;

        /// <summary>
        /// Counts down to dropping the seed, but only while m_poo is set.
        /// </summary>
        protected float m_pooTimer = 0f;

        protected bool m_poo = false;

        /// <summary>
        /// Seed type picked from the last eaten fruit.
        /// </summary>
        protected Seed.SeedType m_pooType;

        /// <summary>
        /// Seconds spent under water in a row; reset as soon as the breathing point is above the
        /// sea level.
        /// </summary>
        protected float m_underWaterTimer = 0f;

        /// <summary>
        /// Stops turns coming faster than one per 0.5 s; changeDirection and decideGoal set it and
        /// check it.
        /// </summary>
        protected float m_changeDirectionCooldown = 0f;

        /// <summary>
        /// Field order here must match load exactly, because load reads values by position; the
        /// base fields are written last, as load reads them last.
        /// </summary>
        public override void save(XmlTextWriter writer)
        {
            //write xml to writer
            XmlHelpWriter.write(writer, "aiState", (int)m_aiState);
            XmlHelpWriter.write(writer, "changeStateTimer", m_changeStateTimer);
            if (m_partner != null)
            {
                // A reference can't be stored, so the partner's name is written and postLoad looks
                // it up again.
                XmlHelpWriter.write(writer, "partner", m_partner.Name);
            }
            else
            {
                // Marker string that postLoad checks so it skips the lookup.
                XmlHelpWriter.write(writer, "partner", "no partner");
            }
            XmlHelpWriter.write(writer, "age", m_age);
            XmlHelpWriter.write(writer, "oldX", m_oldX);
            XmlHelpWriter.write(writer, "dx", m_dx);
            XmlHelpWriter.write(writer, "dxTimer", m_dxTimer);
            XmlHelpWriter.write(writer, "pooTimer", m_pooTimer);
            XmlHelpWriter.write(writer, "poo", m_poo);
            XmlHelpWriter.write(writer, "pooType", (int)m_pooType);
            base.save(writer);
        }

        /// <summary>
        /// Reads the same values in the same order that save wrote them.
        /// </summary>
        public override void load(XmlNodeList xmlNodeList)
        {
            //read from nodes
            m_aiState = (AiState)XmlHelpReader.readInt(xmlNodeList);
            m_changeStateTimer = XmlHelpReader.readFloat(xmlNodeList);
            // Kept as a name here and resolved in postLoad rather than now.
            m_savedPartnerName = XmlHelpReader.readString(xmlNodeList);         
            m_age = XmlHelpReader.readFloat(xmlNodeList);
            m_oldX = XmlHelpReader.readFloat(xmlNodeList);
            m_dx = XmlHelpReader.readFloat(xmlNodeList);
            m_dxTimer = XmlHelpReader.readFloat(xmlNodeList);
            m_pooTimer = XmlHelpReader.readFloat(xmlNodeList);
            m_poo = XmlHelpReader.readBool(xmlNodeList);
            m_pooType = (Seed.SeedType)XmlHelpReader.readInt(xmlNodeList);
            base.load(xmlNodeList);

        }

        /// <summary>
        /// Turns the saved partner name back into a reference through World; the as cast gives null
        /// if the entity found is not an AiCreature.
        /// </summary>
        public override void postLoad()
        {
            if (m_savedPartnerName != "no partner")
            {
                m_partner = World.Instance.getEntity(m_savedPartnerName) as AiCreature;
            }
            base.postLoad();
        }

        /// <summary>
        /// Calls base first, then returns the AI fields to their starting values, so a reset
        /// creature plays its BORN animation again.
        /// </summary>
        public override void resetData()
        {
            //reset data
            base.resetData();
            m_aiState = AiState.BORN;
            m_changeStateTimer = 0f;
            m_partner = null;
            m_savedPartnerName = "";
            m_age = 0f;
            m_oldX = 0f;
            m_dx = 0f;
            m_dxTimer = 0f;
            m_pooTimer = 0f;
            m_poo = false;
            m_underWaterTimer = 0f;
        }

        /// <summary>
        /// Runs one tick: movement, timers, the handler for the current state, then the body checks
        /// (digestion, hunger, age, water). The body checks come after the state handler, so a
        /// death found here takes effect in the DYING branch on the next tick.
        /// </summary>
        protected void behaviour(float dt)
        {
            // Used below by the eating, sex, DYING and BORN branches and for the size update.
            Animation animation = m_renderable as Animation;

            // The movement mode in use. The ToString comparisons below pick out a thrown movement
            // by its type name string.
            CreatureMovement movement = m_creatureMovements[m_currentMovement];

            //add deltatime to cooldown time
            if (m_changeDirectionCooldown > 0f)
            {
                m_changeDirectionCooldown -= dt;
            }

            //Check where to move.
            if (movement.ToString() != "TheGame.Thrown" && !m_carried)
            {
                // No ground check while thrown or carried.
                checkForGround();
            }
            updateMovement(dt);

            //all states must update the changestate timer
            if (ChangeStateTimer > 0f) ChangeStateTimer -= dt;

            /* save last x-position every 0.5 seconds */
            /* helps determine if the creature is stuck */
            if (m_dxTimer >= m_dxSampleTime)
            {
                // Displacement over about 0.5 s. For example, m_oldX 100 and m_x 104 give m_dx 4,
                // which is below 10, so the handlers treat the creature as stuck.
                m_dx = m_x - m_oldX;
                m_dxTimer = 0f;
                m_oldX = m_x;
            }
            else
            {
                // The sample is taken on the first tick at which the timer has reached 0.5 s.
                m_dxTimer += dt;
            }

            // different actions in different states
            if (m_aiState == AiState.IDLE)
            {
                //only go from idle to the other states if not thrown
                if (m_creatureMovements[m_currentMovement].ToString() != "TheGame.Thrown")
                {
                    //find distance to closest fruit
                    MeasureData fruitDistanceData = World.Instance.findClosest("Fruits", typeof(Fruit), new Vector2(m_x, m_y), null);
                    // Either result may be empty; decideGoal checks the fruit and the creature for
                    // null.
                    Fruit closestFruit = fruitDistanceData.entity as Fruit;
                    float fruitDistance = fruitDistanceData.distance;
                    //find distance to closest creature of same type
                    MeasureData creatureDistanceData = World.Instance.findClosest("Creatures", this.GetType(), new Vector2(m_x, m_y), this);
                    // Searches only for creatures of this exact runtime type.
                    AiCreature closestCreature = creatureDistanceData.entity as AiCreature;
                    float creatureDistance = creatureDistanceData.distance;

                    //determine the right action
                    decideGoal(closestFruit, fruitDistance, closestCreature, creatureDistance);
                }
            }
            else if (m_aiState == AiState.FOOD)
            {
                searchForFood();
            }
            else if (m_aiState == AiState.EAT && m_food != null)
            {
                // EAT is only handled while a fruit is still held.
                eating(dt, animation, movement);
            }
            else if (m_aiState == AiState.PARTNER)
            {
                searchForPartner(movement);
            }
            else if (m_aiState == AiState.SEX)
            {
                havingSex(animation, movement);
            }
            else if (m_aiState == AiState.RANDOM)
            {
                randomMovement(movement);
            }
            else if (m_aiState == AiState.DYING)
            {
                Helper.clearAll(m_body);
                if (animation.animationEnded())
                {
                    // The cause logged is chosen by checking hunger first, then age, then water. A
                    // creature that is both starving and old is logged as starved.
                    deleteMe();

                    if (m_hunger >= 100f)
                    {
                        Logger.Instance.log(this.ToString() + " died of starvation at an age of " + m_age + " seconds.");
                    }
                    else if (m_age >= m_deathAge)
                    {
                        Logger.Instance.log(this.ToString() + " died of old age with a hunger level of " + m_hunger + "%.");
                    }
                    else if (m_y + m_breathingPosY > Sea.Instance.Level)
                    {
                        Logger.Instance.log(this.ToString() + " died of drowning.");
                    }
                    else
                    {
                        Logger.Instance.log(this.ToString() + " died of unknown reason.");
                    }
                }
            }
            else if (m_aiState == AiState.BORN)
            {
                Helper.clearAll(m_body);
                if (animation.animationEnded())
                {
                    // The birth animation has finished, so decideGoal takes over from the next
                    // tick.
                    m_aiState = AiState.IDLE;
                }
            }
            else if (m_aiState == AiState.AVOID)
            {
                avoid();
            }

            //poo
            if (m_poo)
            {
                // Digestion stops while mating and carries on afterwards.
                if (m_aiState != AiState.SEX)
                {
                    m_pooTimer -= dt;
                }

                // Drops a seed of the eaten fruit's type at the creature's position, then clears
                // the flag so this happens once per fruit.
                if (m_pooTimer <= 0f)
                {
                    //poo out the seed
                    GameEntityFactory.Instance.createSeed(m_x, m_y, m_pooType);
                    if (m_renderable.isOnScreen())
                    {
                        // The sound plays only when the creature is on screen.
                        m_soundBank.PlayCue("Fart");
                    }
                    m_poo = false;
                }
            }

            //make them more hungry
            m_hunger += dt * m_hungerSpeed;

            //die of hunger or reset hunger to 0
            if (m_hunger >= 100f)
            {
                // die can be called from several checks in one tick; only the first call changes
                // anything.
                die(animation);
            }
            else if (m_hunger < 0f)
            {
                // eat subtracts the fruit's food value, which can push hunger below zero; it is
                // clamped here.
                m_hunger = 0f;
            }

            //make the creatures grow older
            m_age += dt;


            //die of old age
            if (m_age > m_deathAge)
            {
                // Old age uses a strict greater-than, so an age exactly equal to m_deathAge does
                // not kill yet.
                die(animation);
            }

            //how long time have they been under water?
            if (m_y + m_breathingPosY > Sea.Instance.Level)
            {
                // The timer keeps counting in every state, including AVOID, and is reset only when
                // the creature is back above water.
                m_underWaterTimer += dt;
                // Reacts once on entering water: turn if the cooldown allows, jump, and flee for
                // 2.5 s. If AVOID runs out while still submerged, IDLE is overwritten here and the
                // reaction happens again.
                if (m_aiState != AiState.AVOID && m_aiState != AiState.DYING)
                {
                    changeDirection();
                    m_creatureMovements[m_currentMovement].jump();
                    m_aiState = AiState.AVOID;
                    m_changeStateTimer = 2.5f;
                }

                // For example, with m_holdBreathTime at 4, the creature dies on the first tick the
                // timer passes 4 s without surfacing.
                if (m_underWaterTimer > m_holdBreathTime)
                {
                    //death :-(
                    die(animation);

                }
            }
            else
            {
                m_underWaterTimer = 0f;
            }

            //set size
            animation.Size = m_size;


            //reset aistates if a fruit has been deleted. similar to partner/sex clause
            if (m_food != null && m_food.DeleteMe)
            {
                // Covers a fruit deleted by some other code while held; eating clears m_food
                // itself when it finishes normally.
                m_food = null;
                m_aiState = AiState.IDLE;
            }

            //reset aistates on both if someone has been deleted           
            if (m_partner != null && m_partner.DeleteMe)
            {
                // Only this side is reset; the deleted partner is not updated.
                m_partner = null;
                m_aiState = AiState.IDLE;
            }
        }

        /// <summary>
        /// Keeps both creatures facing each other and at the same height for the mating time (4.5
        /// s, set in mate). Then it sends both to RANDOM and creates one child.
        /// </summary>
        protected void havingSex(Animation animation, CreatureMovement movement)
        {
            //face partner
            if (m_x < m_partner.X)
            {
                m_direction = Direction.RIGHT;
                animation.TheSpriteEffects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                movement.right();
            }
            else
            {
                m_direction = Direction.LEFT;
                animation.TheSpriteEffects = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                movement.left();
            }
            // Snaps the partner's body to this creature's height so the pair stays level.
            m_partner.TheBody.State.Position.Linear.Y = m_body.State.Position.Linear.Y;

            //make child
            if (ChangeStateTimer <= 0f)
            {
                m_aiState = AiState.RANDOM;
                // Roam for 0 to 2 s before deciding again.
                ChangeStateTimer = (float)Helper.random.NextDouble() * 2f;
                // 80 is above the partner threshold of 50, so neither creature looks for a partner
                // again until it has eaten. It is above the food threshold of 10, so a fruit
                // within range is sought at once.
                m_hunger = 80f;

                createChild();


                // Moving the partner out of SEX here keeps it from running this branch too, so one
                // pairing normally gives one child.
                m_partner.TheAiState = AiState.RANDOM;
                m_partner.ChangeStateTimer = (float)Helper.random.NextDouble() * 2f;
                m_partner.Hunger = 80f;

            }
        }

        /// <summary>
        /// Always override this method if you need to create a child. Child logic handled here
        /// </summary>
        protected virtual void createChild()
        {

        }

        /// <summary>
        /// used to interrupt sex DURING sex, NOT BEFORE!
        /// </summary>
        public void interruptSex()
        {
            // Breaks the link on both sides and sends both back to IDLE; it does nothing when
            // there is no partner.
            if (m_partner != null)
            {
                m_partner.Partner = null;
                m_partner.m_aiState = AiState.IDLE;
                m_partner = null;
                m_aiState = AiState.IDLE;
                control(0);
            }
        }

        /// <summary>
        /// Holds the creature still and pulls the fruit toward its mouth at 50 units per second
        /// until it is within m_mouthXPos of m_x, keeping it at mouth height. For example, a fruit
        /// 20 units to the right with tolerance 5 moves left until it is within 5 units. When the
        /// 1.2 s set by eat runs out, the fruit is deleted and digestion starts.
        /// </summary>
        protected void eating(float dt, Animation animation, CreatureMovement movement)
        {
            // Stops walking while eating; only the fruit moves.
            movement.stop();
            //Fruit "suckes" up to creature
            if (m_food.X > m_x + m_mouthXPos)
            {
                m_food.TheBody.State.Position.Linear.X -= dt * 50;
                // Turns to face the fruit, flipping the sprite when facing right.
                m_direction = Direction.RIGHT;
                animation.TheSpriteEffects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
            }
            else if (m_food.X < m_x - m_mouthXPos)
            {
                m_food.TheBody.State.Position.Linear.X += dt * 50;
                m_direction = Direction.LEFT;
                animation.TheSpriteEffects = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
            }
            m_food.TheBody.State.Position.Linear.Y = m_y + m_mouthYPos;

            //eat time is over - delete fruit
            if (ChangeStateTimer <= 0f)
            {
                m_poo = true;
                // 15 s plus 0 to 5 s, so the seed drops 15 to 20 s after the meal.
                m_pooTimer = m_waitUntilPooTime + 5f * (float)Helper.random.NextDouble();

                //what kind of fruit has been eaten?
                if (m_food.TheFruitType == Fruit.FruitType.BLUEBERRY)
                    m_pooType = Seed.SeedType.BLUEBERRY_TREE;
                else if (m_food.TheFruitType == Fruit.FruitType.LINGON)
                    m_pooType = Seed.SeedType.LINGON_TREE;
                else if (m_food.TheFruitType == Fruit.FruitType.CLOUDBERRY)
                    m_pooType = Seed.SeedType.CLOUDBERRY_TREE;
                else if (m_food.TheFruitType == Fruit.FruitType.STARBERRY)
                    m_pooType = Seed.SeedType.STARBERRY_TREE;
                else if (m_food.TheFruitType == Fruit.FruitType.ONION)
                    m_pooType = Seed.SeedType.ONION_TREE;

                // Flags the fruit for deletion and drops the reference, so the deleted-fruit check
                // in behaviour does not fire for it.
                m_food.deleteMe();
                m_food = null;

                // After eating, the creature roams for 0 to 2 s before choosing again.
                m_aiState = AiState.RANDOM;
                ChangeStateTimer = (float)Helper.random.NextDouble() * 2f;
            }
        }

        /// <summary>
        /// Keeps walking the chosen way and turns back when stuck, until the timer set on entry (0
        /// to 2 s or 3 to 6 s) runs out.
        /// </summary>
        protected void randomMovement(CreatureMovement movement)
        {
            //walk in current direction
            walkInCurrentDirection();
            //check if stuck
            if (Math.Abs(m_dx) < m_minimumMovementToNotBeStuck)
            {
                //walk back
                changeDirection();
                // Makes the stale sample look like large movement, so the same reading does not
                // cause another turn before the next 0.5 s sample replaces it.
                m_dx = 100000f;
            }

            //stop moving randomly
            if (ChangeStateTimer <= 0f)
            {
                // Returning to IDLE lets decideGoal choose a new goal on the next tick.
                m_aiState = AiState.IDLE;
            }
        }

        /// <summary>
        /// use this method to change direction!
        /// </summary>
        private void changeDirection()
        {
            //if change direction cooldown has been reset, then go ahead and change direction, else nothing happens
            if (m_changeDirectionCooldown <= 0f)
            {
                // Calls within 0.5 s of the last turn are ignored. So if the creature is stuck and
                // enters water in the same tick, it turns only once.
                if (m_direction == Direction.LEFT)
                {
                    m_creatureMovements[m_currentMovement].right();
                    m_direction = Direction.RIGHT;
                }
                else
                {
                    m_creatureMovements[m_currentMovement].left();
                    m_direction = Direction.LEFT;
                }
                //add cooldown
                m_changeDirectionCooldown = 0.5f;
            }
        }

        /// <summary>
        /// Walks toward the creature chosen by decideGoal; mating itself starts only in
        /// collisionHandling. Being stuck makes it jump and decide again, and so does the 0.5 to 1
        /// s timer running out.
        /// </summary>
        protected void searchForPartner(CreatureMovement movement)
        {
            //walk in current direction
            walkInCurrentDirection();

            //stop if stuck
            if (Math.Abs(m_dx) < m_minimumMovementToNotBeStuck)
            {
                // Jumps to get over the obstacle and goes back to IDLE so a new goal is chosen
                // from the new position.
                movement.jump();
                m_aiState = AiState.IDLE;
            }

            //change looking for partner to idle
            if (ChangeStateTimer <= 0)
            {
                m_aiState = AiState.IDLE;
            }
        }

        /// <summary>
        /// Walks toward the fruit chosen by decideGoal until collisionHandling finds a reachable
        /// fruit and switches to EAT. Being stuck makes it jump and decide again, and so does the
        /// timer running out.
        /// </summary>
        protected void searchForFood()
        {
            //walk in current direction
            walkInCurrentDirection();

            //stop if stuck
            if (Math.Abs(m_dx) < m_minimumMovementToNotBeStuck)
            {
                m_creatureMovements[m_currentMovement].jump();
                m_aiState = AiState.IDLE;
            }

            //change looking for food to idle
            if (ChangeStateTimer <= 0)
            {
                m_aiState = AiState.IDLE;
            }
        }

        /// <summary>
        /// Keeps fleeing for as long as the timer set on entry lasts (2.5 s when leaving water).
        /// Unlike the search states, being stuck only makes it jump and does not end the state.
        /// </summary>
        protected virtual void avoid()
        {
            //walk in current direction
            walkInCurrentDirection();

            //jump if stuck
            if (Math.Abs(m_dx) < m_minimumMovementToNotBeStuck)
            {
                m_creatureMovements[m_currentMovement].jump();
            }

            //change avoiding to idle
            if (ChangeStateTimer <= 0)
            {
                m_aiState = AiState.IDLE;
            }
        }

        /// <summary>
        /// Basic logic to decide what animal should do.
        /// </summary>
        protected virtual void decideGoal(Fruit closestFruit, float fruitDistance, AiCreature closestCreature, float creatureDistance)
        {
            //do stuff basied on close fruit, hungry and distance to fruit
            if (m_hunger > m_searchForFoodTreshold && closestFruit != null &&
                fruitDistance < m_searchDistance && m_changeDirectionCooldown <= 0f)
            {
                //search for food towards the fruit
                if (closestFruit.X < m_x)
                {
                    // Food comes first: hunger above 10, a fruit within 1500 and no recent turn.
                    // For example, hunger 30 with a fruit 800 units away at a smaller X sends the
                    // creature left in FOOD for 0.5 to 1 s.
                    m_creatureMovements[m_currentMovement].left();
                    m_direction = Direction.LEFT;
                }
                else
                {
                    m_creatureMovements[m_currentMovement].right();
                    m_direction = Direction.RIGHT;
                }
                //add cooldown
                m_changeDirectionCooldown = 0.5f;

                // The short timer makes decideGoal run again soon, so the direction is corrected
                // if the target moves.
                m_aiState = AiState.FOOD;
                ChangeStateTimer = 0.5f + 0.5f * (float)Helper.random.NextDouble();
            }
            //intitate sex
            else if (m_hunger < m_searchForPartnerTreshold && m_age > 10f && closestCreature != null && closestCreature.m_aiState != AiState.SEX &&   
                creatureDistance < m_searchDistance && m_changeDirectionCooldown <= 0f)
            {
                //move towards the other creature
                if (closestCreature.X < m_x)
                {
                    // A partner is sought only when hunger is below 50, age is over 10 s and the
                    // nearest same-type creature is not already mating. Hunger between 10 and 50
                    // with a fruit in range still picks food first.
                    m_creatureMovements[m_currentMovement].left();
                    m_direction = Direction.LEFT;
                }
                else
                {
                    m_creatureMovements[m_currentMovement].right();
                    m_direction = Direction.RIGHT;
                }
                //add cooldown
                m_changeDirectionCooldown = 0.5f;

                // As with food, the short timer makes decideGoal check the direction again soon.
                m_aiState = AiState.PARTNER;
                ChangeStateTimer = 0.5f + 0.5f * (float)Helper.random.NextDouble();
            }
            else
            {
                //else walk randomly
                int direction = Helper.random.Next(0, 2);
                // Next(0, 2) returns 0 or 1, so one of the two branches always runs. This branch
                // is also chosen whenever the turn cooldown blocks both targeted goals.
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
                // Random roaming lasts 3 to 6 s.
                ChangeStateTimer = 3f + 3f * (float)Helper.random.NextDouble();
            }
        }

        public override void collisionHandling()
        {
            // m_collisions is locked while iterating, so other code that locks it cannot change the list
            // mid-loop.
            lock (m_collisions)
            {
                // The state is checked again for each entry. Once eat or mate changes it, later
                // collisions in the same list no longer match, so at most one fruit or one partner
                // is taken per pass.
                foreach (CollisionEventArgs cea in m_collisions)
                {
                    if (cea != null)
                    {
                        // Fruit counts only while looking for food.
                        if (m_aiState == AiState.FOOD)
                        {
                            // eating fruit
                            Fruit fruit = cea.Other.Tag as Fruit;

                            if (fruit != null)
                            {
                                //different boxes for left and right
                                if (m_direction == Direction.LEFT)
                                {
                                    //check if a fruit is in front of the creature
                                    if (fruit.Y <= m_y + m_groundDownPoint.Y && fruit.X - fruit.TheBody.Mass.Mass * 10f < m_x - m_mouthXPos)
                                    {
                                        //eat fruit
                                        eat(fruit);
                                    }
                                }
                                else
                                {
                                    // Mirror of the left-facing test: with the same numbers,
                                    // fruit.X + 5 > 105 means fruit.X > 100.
                                    if (fruit.Y <= m_y + m_groundDownPoint.Y && fruit.X + fruit.TheBody.Mass.Mass * 10f > m_x + m_mouthXPos)
                                    {
                                        //eat fruit
                                        eat(fruit);
                                    }
                                }
                            }
                        }
                        else if (m_aiState == AiState.PARTNER && cea.Other.Tag.GetType() == this.GetType())
                        {
                            // Mating needs the exact same runtime type, heights within 10 units,
                            // and the other creature also in PARTNER.
                            AiCreature ai = (AiCreature)cea.Other.Tag;

                            //allow some difference for y
                            if (Math.Abs(ai.m_y - m_y) < 10f)
                            {
                                if (ai.m_aiState == AiState.PARTNER)
                                {
                                    //have sex!!!
                                    mate(ai);
                                }
                            }
                        }
                        else if (cea.Other.Tag is MoveableObject)
                        {
                            float xspeed = cea.Other.State.Velocity.Linear.Magnitude;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links both creatures and puts both into SEX for 4.5 s. Since the other creature is now
        /// in SEX, its own collision handling will not call mate back.
        /// </summary>
        protected virtual void mate(AiCreature otherCreature)
        {
            //mate with other creature
            m_partner = otherCreature;
            m_partner.Partner = this;
            m_aiState = AiState.SEX;
            m_partner.TheAiState = AiState.SEX;
            m_changeStateTimer = 4.5f;
            m_partner.ChangeStateTimer = 4.5f;            
            playMateSound();
        }

        /// <summary>
        /// Takes the fruit and applies its food value at once; the eating animation then runs for
        /// 1.2 s. A large food value can push hunger below zero until behaviour clamps it.
        /// </summary>
        protected override void eat(Fruit fruit)
        {
            m_food = fruit;
            // The fruit is flagged to be released and told it is being eaten before eating starts
            // moving it toward the mouth.
            fruit.ReleaseMe = true;
            fruit.getEaten();
            m_hunger -= fruit.FoodValue;
            m_aiState = AiState.EAT;
            ChangeStateTimer = 1.2f;
            playEatSound();
        }

        /// <summary>
        /// Only the first call restarts the animation at frame 0. Later calls leave the death
        /// animation running so DYING can see it end.
        /// </summary>
        private void die(Animation animation)
        {
            if (m_aiState != AiState.DYING)
            {
                animation.Frame = 0;
                m_aiState = AiState.DYING;
            }
        }


        #region Properties

        /// <summary>
        /// Public so a partner can change this creature's state during mating.
        /// </summary>
        public AiState TheAiState
        {
            get { return m_aiState; }
            set { m_aiState = value; }
        }

        /// <summary>
        /// Also set by the partner in mate and havingSex, so both creatures keep their own
        /// countdown.
        /// </summary>
        public float ChangeStateTimer
        {
            get { return m_changeStateTimer; }
            set { m_changeStateTimer = value; }
        }

        /// <summary>
        /// havingSex uses this setter to set the partner's hunger.
        /// </summary>
        public float Hunger
        {
            get { return m_hunger; }
            set { m_hunger = value; }
        }

        /// <summary>
        /// Set by mate and interruptSex on the other creature.
        /// </summary>
        public AiCreature Partner
        {
            get { return m_partner; }
            set { m_partner = value; }
        }

        #endregion

        /// <summary>
        /// Sends the move command again each tick for the current direction; any direction other
        /// than LEFT or RIGHT sends nothing.
        /// </summary>
        protected void walkInCurrentDirection()
        {
            if (m_direction == Direction.LEFT)
            {
                m_creatureMovements[m_currentMovement].left();
            }
            else if (m_direction == Direction.RIGHT)
            {
                m_creatureMovements[m_currentMovement].right();
            }
        }

        /// <summary>
        /// Adds nothing to the base deletion.
        /// </summary>
        public override void deleteMe()
        {
            base.deleteMe();

        }

        /// <summary>
        /// Public so other code can read or set the turn cooldown.
        /// </summary>
        public float ChangeDirectionCooldown
        {
            get { return m_changeDirectionCooldown; }
            set { m_changeDirectionCooldown = value; }
        }
    }
}
