using System;
using AdvanceMath;
using Microsoft.Xna.Framework;
using PerfectGameEngine;

namespace TheGame
{
    /// <summary>
    /// The creature the keys steer. It walks, jumps and flies with the movements the factory gives
    /// it, lifts and throws liftable entities, eats fruit, turns the water tap, enters doors and goes
    /// home to the tower top. Saved and loaded with the Creature fields only.
    /// </summary>
    public class Player : Creature
    {
        private bool m_dead = false;
        private Entity m_carriedObject = null;
        private Entity m_thrownObject = null;
        private float m_starberryEffectTimer = 0f;
        private Entity m_enteredDoor = null;
        // How close an entity must be to be lifted, eaten, entered or turned.
        private float m_reach = 150f;

        public Player()
        {
        }

        /// <summary>
        /// Like AiCreature.behaviour: ground check (unless thrown), then the keys to the current
        /// movement, then updateMovement. Below the sea the player goes home, or dies if even the
        /// tower top is flooded.
        /// </summary>
        public override void control(float dt)
        {
            PlayerRenderable renderable = m_renderable as PlayerRenderable;
            CreatureMovement movement = m_creatureMovements[m_currentMovement];
            bool goingHome = movement is TeleportHomeWhenFlooded || movement is Plopp;

            if (!(movement is Thrown))
            {
                checkForGround();
            }

            if (!goingHome)
            {
                if (m_body.State.Position.Linear.Y > Sea.Instance.Level)
                {
                    // Positive y is down, so a tower top below the sea level is under water too.
                    if (Tower.Instance.getTopPoint().Y > Sea.Instance.Level)
                    {
                        m_dead = true;
                    }
                    else
                    {
                        setMovement("TheGame.TeleportHomeWhenFlooded");
                    }
                }
                else if (InputManager.C.JustPressed)
                {
                    setMovement("TheGame.TeleportHomeWhenFlooded");
                }
                else
                {
                    steer(movement);
                    act(movement is WalkingOnGround, renderable);
                }
            }
            updateMovement(dt);

            // The carried entity is not updated while carried; it is held still and drawn at the
            // lift arm by PlayerRenderable.
            if (m_carriedObject != null)
            {
                Helper.clearAll(m_carriedObject.TheBody);
            }

            // It leaves the lift arm inside the player's body, so it passes through the player
            // until it is out of reach.
            if (m_thrownObject != null && !Helper.withinDistance(new Vector2(m_x, m_y), new Vector2(m_thrownObject.X, m_thrownObject.Y), m_reach))
            {
                m_thrownObject.TheBody.IsCollidable = true;
                m_thrownObject = null;
            }

            // The fruit being eaten shrinks by itself; it is held at the mouth until it is gone.
            if (m_food != null)
            {
                m_food.setPosition(m_x, m_y - 50f);
                if (m_food.Size <= 0f)
                {
                    m_food.deleteMe();
                    m_food = null;
                }
            }

            if (m_starberryEffectTimer > 0f)
            {
                m_starberryEffectTimer -= dt;
                if (m_starberryEffectTimer < 0f)
                {
                    m_starberryEffectTimer = 0f;
                }
            }

            setAnimation(renderable);
        }

        /// <summary>
        /// Left/Right walk (or turn in the air), Up/Down climb and dive while flying, Jump jumps, and
        /// in the air flies or stops flying.
        /// </summary>
        private void steer(CreatureMovement movement)
        {
            bool flying = movement is Fly;
            if (InputManager.Left.IsDown)
            {
                movement.left();
            }
            else if (InputManager.Right.IsDown)
            {
                movement.right();
            }
            else if (!flying)
            {
                movement.stop();
            }

            // Fly's stop means flying straight, so it is called when neither Up nor Down is held.
            if (InputManager.Up.IsDown)
            {
                movement.up();
            }
            else if (InputManager.Down.IsDown)
            {
                movement.down();
            }
            else if (flying)
            {
                movement.stop();
            }

            if (InputManager.Jump.JustPressed)
            {
                movement.jump();
            }
        }

        /// <summary>
        /// B lifts the nearest liftable entity or throws the carried one, A eats the nearest fruit,
        /// and Up on the ground enters a door or turns the water tap's crank.
        /// </summary>
        private void act(bool onGround, PlayerRenderable renderable)
        {
            if (InputManager.B.JustPressed)
            {
                if (m_carriedObject != null)
                {
                    throwCarriedObject();
                }
                else
                {
                    lift(closestLiftable());
                }
                renderable.ShowLiftArm = m_carriedObject != null;
            }

            if (InputManager.A.JustPressed && m_food == null)
            {
                Fruit fruit = closest("Fruits", typeof(Fruit)) as Fruit;
                if (fruit != null && fruit.TheFruitPhase != Fruit.FruitPhase.GETTING_EATEN)
                {
                    eat(fruit);
                }
            }

            if (InputManager.Up.JustPressed && onGround)
            {
                Entity door = closest("OtherObjects", typeof(FinalDoor));
                if (door == null)
                {
                    door = closest("OtherObjects", typeof(Door));
                }
                if (door != null)
                {
                    m_enteredDoor = door;
                }
                else if (closest("OtherObjects", typeof(WaterTap)) != null)
                {
                    WaterTap.On = !WaterTap.On;
                }
            }
        }

        /// <summary>
        /// The nearest entity of exactly this type in the list, if it is within reach.
        /// </summary>
        private Entity closest(string listName, Type type)
        {
            MeasureData measureData = World.Instance.findClosest(listName, type, new Vector2(m_x, m_y), this);
            if (measureData.distance < m_reach)
            {
                return measureData.entity;
            }
            return null;
        }

        private Entity closestLiftable()
        {
            Entity closestEntity = null;
            float closestDistance = m_reach * m_reach;
            foreach (Entity e in World.Instance.getAllEnts())
            {
                // Pieces stuck on the tower are ignored when searching, so they stay put.
                if (e.Liftabe && !e.IgnoreWhenSearchingForClosest)
                {
                    float distance = Helper.getSquaredDistance(new Vector2(m_x, m_y), new Vector2(e.X, e.Y));
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestEntity = e;
                    }
                }
            }
            return closestEntity;
        }

        private void lift(Entity entity)
        {
            if (entity != null)
            {
                AiCreature aiCreature = entity as AiCreature;
                if (aiCreature != null)
                {
                    aiCreature.interruptSex();
                }
                entity.Carried = true;
                entity.TheBody.IsCollidable = false;
                m_carriedObject = entity;
            }
        }

        /// <summary>
        /// Thrown forward and up in the facing direction; a creature tumbles as Thrown until it
        /// lands.
        /// </summary>
        private void throwCarriedObject()
        {
            float xSpeed = 500f;
            if (m_direction == Direction.LEFT)
            {
                xSpeed = -xSpeed;
            }
            m_carriedObject.Carried = false;
            m_carriedObject.TheBody.State.Velocity.Linear = new Vector2D(m_body.State.Velocity.Linear.X + xSpeed, -400f);
            Creature creature = m_carriedObject as Creature;
            if (creature != null)
            {
                creature.setMovement("TheGame.Thrown");
            }
            if (m_thrownObject != null)
            {
                m_thrownObject.TheBody.IsCollidable = true;
            }
            m_thrownObject = m_carriedObject;
            m_carriedObject = null;
        }

        /// <summary>
        /// Like AiCreature.eat, without the eating state: the fruit shrinks away at the mouth. A
        /// starberry puts the bubble (the invisible hat) on for World.InvisibleHatTime seconds.
        /// </summary>
        protected override void eat(Fruit fruit)
        {
            m_food = fruit;
            fruit.ReleaseMe = true;
            fruit.getEaten();
            if (fruit.TheFruitType == Fruit.FruitType.STARBERRY)
            {
                m_starberryEffectTimer = World.InvisibleHatTime;
            }
        }

        private void setAnimation(PlayerRenderable renderable)
        {
            string movement = currentMovement();
            bool lifting = m_carriedObject != null;
            Vector2 hotspot = new Vector2(75f, 130f);
            if (movement == "TheGame.TeleportHomeWhenFlooded")
            {
                // Held at the first frame, so the plopp at the top starts from it.
                renderable.restart();
            }
            else if (movement == "TheGame.Plopp")
            {
                renderable.setAll(15f, "Plopp", new Vector2(75f, 200f), 150, false);
            }
            else if (movement == "TheGame.Fly")
            {
                renderable.setAll(20f, "PlayerFly", hotspot, 150, true);
            }
            else if (movement == "TheGame.Thrown")
            {
                renderable.setAll(20f, "PlayerOuch", hotspot, 150, true);
            }
            else if (movement == "TheGame.Jumping")
            {
                renderable.setAll(20f, lifting ? "PlayerJumpLift" : "PlayerJumpLeft", hotspot, 150, true);
            }
            else if (movement == "TheGame.WalkingOnGround")
            {
                renderable.setAll(20f, lifting ? "PlayerWalkLift" : "PlayerWalk", hotspot, 150, true);
            }
            else
            {
                renderable.setAll(20f, lifting ? "PlayerFallLift" : "PlayerFallLeft", hotspot, 150, true);
            }
        }

        public bool Dead
        {
            get { return m_dead; }
        }

        public Entity CarriedObject
        {
            get { return m_carriedObject; }
        }

        public float StarberryEffectTimer
        {
            get { return m_starberryEffectTimer; }
        }

        /// <summary>
        /// The Door or FinalDoor the player went in through; PlayState reads it and sets it back to
        /// null.
        /// </summary>
        public Entity EnteredDoor
        {
            get { return m_enteredDoor; }
            set { m_enteredDoor = value; }
        }
    }
}
