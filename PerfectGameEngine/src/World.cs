/*
 * Holds the game's entities in named lists, the ground nodes and lines, and the physics and audio
 * engines, and drives each frame. Entity adds and removes are queued under locks and applied at
 * fixed points in update. Queued adds come first, then entity and ground updates unless paused,
 * then queued removes, and last, ground objects flagged DeleteMe are dropped. setPhysicsEngine and
 * setAudioEngine must be called before reset or Paused is used, and createEntityList must run
 * before entities go into that list. reset tears the level down and rebuilds gravity, water and
 * the audio categories.
 */
using System;
using System.Collections.Generic;

using AdvanceMath;
using AdvanceMath.Geometry2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Physics2DDotNet;
using Physics2DDotNet.PhysicsLogics;

namespace PerfectGameEngine
{
    /// <summary>
    /// Pairs a queued entity with the name of the list it joins when queued adds are applied.
    /// </summary>
    public class EntityWithList
    {
        public Entity Entity;
        public string ListName;
    }


    public class World
    {
        // singleton, motsats till static
        static World m_instance;
        /// <summary>
        /// Pending changes, filled by addEntity and removeEntity under locks on these lists and
        /// drained by update.
        /// </summary>
        private List<EntityWithList> m_entsAddsThisFrame;
        private List<Entity> m_entsRemovesThisFrame;

        /// <summary>
        /// Updated, rendered and searched in creation order.
        /// </summary>
        List<EntityList> m_entityLists = new List<EntityList>();

        List<GroundNode> m_groundNodes;
        List<GroundLine> m_groundLines;

        private PhysicsEngine m_physicsEngine;
        private PhysicsTimer m_physicsTimer;

        private LineFluidLogic m_waterLogic;

        AudioEngine m_audioEngine;
        public AudioCategory m_soundEffects;
        public AudioCategory m_music;
        public AudioCategory m_bgNoise;
        public AudioCategory m_organ;

        bool m_paused;

        /// <summary>
        /// Level borders; -1000 to 1000 on each axis until setBorders.
        /// </summary>
        private float m_topBorder;
        private float m_bottomBorder;
        private float m_leftBorder;
        private float m_rightBorder;

        Vector2 m_centerOfTheWorld;
        bool m_musicIsOn;

        public bool m_fullGame;
        public const float InvisibleHatTime = 10.0f;

        private World()
        {
            m_entsAddsThisFrame = new List<EntityWithList>();
            m_entsRemovesThisFrame = new List<Entity>();
            m_groundNodes = new List<GroundNode>();
            m_groundLines = new List<GroundLine>();

            m_topBorder = -1000;
            m_bottomBorder = 1000;
            m_leftBorder = -1000;
            m_rightBorder = 1000;

            m_centerOfTheWorld = new Vector2( 0, 0 );

            m_paused = false;
        }

        ~World()
        {
            m_instance = null;
        }

        public static World Instance
        {
            get
            {
                if ( m_instance == null )
                {
                    m_instance = new World();
                }
                return m_instance;
            }
        }

        public bool Paused
        {
            get { return m_paused; }
            set
            {
                // Also stops or starts the physics timer and pauses or resumes the Music, SoundFx
                // and Organ categories; BgNoise is left as is.
                m_paused = value;
                m_physicsTimer.IsRunning = !m_paused;
                if ( m_paused )
                {
                    AudioCategory music = m_audioEngine.GetCategory( "Music" );
                    music.Pause();
                    AudioCategory sfx = m_audioEngine.GetCategory( "SoundFx" );
                    sfx.Pause();
                    AudioCategory organ = m_audioEngine.GetCategory( "Organ" );
                    organ.Pause();
                }
                else
                {
                    AudioCategory music = m_audioEngine.GetCategory( "Music" );
                    music.Resume();
                    AudioCategory sfx = m_audioEngine.GetCategory( "SoundFx" );
                    sfx.Resume();
                    AudioCategory organ = m_audioEngine.GetCategory( "Organ" );
                    organ.Resume();
                }

            }
        }
        

        public void setPhysicsEngine( PhysicsEngine physicsEngine, PhysicsTimer physicsTimer )
        {
            m_physicsEngine = physicsEngine;
            m_physicsTimer = physicsTimer;
        }

        

        public PhysicsEngine ThePhysicsEngine
        {
            get { return m_physicsEngine; }
        }
        public void setAudioEngine( AudioEngine audioEngine )
        {
            m_audioEngine = audioEngine;
        }

        public void setBorders( float top, float bottom, float left, float right )
        {
            m_topBorder = top;
            m_bottomBorder = bottom;
            m_leftBorder = left;
            m_rightBorder = right;
        }

        public void reset()
        {
            // Tears down queued changes, every entity, the ground objects, the physics engine and
            // help state, then rebuilds gravity, water, the timer state, camera mode, wind and the
            // audio categories. Both engines must be set.
            m_entsAddsThisFrame.Clear();
            m_entsRemovesThisFrame.Clear();
            

            foreach ( EntityList el in m_entityLists )
            {
                el.deleteAll();
            }

            m_groundLines.Clear();
            m_groundNodes.Clear();
            m_physicsEngine.Clear();

            // help vars have weak pointers just to these objects
            HelpManager.Instance.reset();

            View.Instance.Target = null;

            // Blocks until pending finalizers have run, after the references above were dropped.
            System.GC.WaitForPendingFinalizers();

            // Gravity of 1200 along positive y, which is downward since screen y grows downward.
            m_physicsEngine.AddLogic( new GravityField( new Vector2D( 0, 1200 ), new Lifespan() ) );

            changeWaterLevelPhysics();

            m_physicsTimer.IsRunning = !m_paused;
            View.Instance.Target = null;
            CameraMan.Instance.TheMode = CameraMan.CameraMode.NORMAL;
            Wind.Instance.m_force = new Vector2D( 0, 0 );

            // The public category fields are only set here, so they stay null until the first
            // reset.
            m_music = m_audioEngine.GetCategory( "Music" );
            m_soundEffects = m_audioEngine.GetCategory( "SoundFx" );
            m_bgNoise = m_audioEngine.GetCategory( "BgNoise" );
            m_organ = m_audioEngine.GetCategory( "Organ" );
        }

        public void changeWaterLevelPhysics()
        {
            if ( m_waterLogic != null )
            {
                // Expiring the lifespan lets the engine drop the previous water logic, so only one
                // stays active.
                m_waterLogic.Lifetime.IsExpired = true;
            }
            // Built from Sea.Instance.Level at call time, so call this again after changing the
            // level.
            m_waterLogic = new LineFluidLogic( new Line( 0, -1, -Sea.Instance.Level ), 0.5f, 0.005f, new Vector2D( 0, 0 ), new Lifespan() );
            m_physicsEngine.AddLogic( m_waterLogic );
        }


        public void render( float dt, bool renderGroundNodes )
        {
            foreach ( GroundLine gl in m_groundLines )
            {
                gl.render( dt );
            }

            if ( renderGroundNodes == true )
            {
                foreach ( GroundNode ln in m_groundNodes )
                {
                    ln.render( dt );
                }
            }

            foreach ( EntityList el in m_entityLists )
            {
                el.render( dt );
            }

        }

        public void update( float dt )
        {
            // Adds run even when paused, so entities queued since the last frame, such as those
            // created in collisions, join before the updates.
            handleAddsThisFrame();  // lägg till nya entities som skapats i collisions

            if ( !m_paused )
            {
                foreach ( EntityList el in m_entityLists )
                {
                    el.update( dt );
                }

                foreach ( GroundNode ln in m_groundNodes )
                {
                    ln.update( dt );
                }
                foreach ( GroundLine gl in m_groundLines )
                {
                    gl.update( dt );
                }
            }

            // Removal requests made during the updates take effect only after every list has
            // finished updating.
            handleRemovesThisFrame();   // ta bort
            // Counting down keeps indices valid while flagged ground objects are removed.
            for ( int i = m_groundLines.Count - 1; i >= 0; i-- )
            {
                if ( m_groundLines[ i ].DeleteMe )
                {
                    m_groundLines.RemoveAt( i );
                }
            }
            for ( int i = m_groundNodes.Count - 1; i >= 0; i-- )
            {
                if ( m_groundNodes[ i ].DeleteMe )
                {
                    m_groundNodes.RemoveAt( i );
                }
            }
        }

        private void handleAddsThisFrame()
        {
            lock ( m_entsAddsThisFrame )
            {

                foreach ( EntityWithList e in m_entsAddsThisFrame )
                {
                    // An add that is applied cancels a pending remove of the same entity.
                    addEntityToList( e );
                    lock ( m_entsRemovesThisFrame )
                    {
                        m_entsRemovesThisFrame.Remove( e.Entity );
                    }
                }
                m_entsAddsThisFrame.Clear();
            }
        }

        private void handleRemovesThisFrame()
        {
            lock ( m_entsRemovesThisFrame )
            {
                foreach ( Entity e in m_entsRemovesThisFrame )
                {
                    removeEntityFromList( e );
                }
                m_entsRemovesThisFrame.Clear();
            }
        }

        /// <summary>
        /// Only queues the entity: it reaches its list in the next update, and is dropped if no
        /// list has that name.
        /// </summary>
        public void addEntity( Entity entity, string listName )
        {
            lock ( m_entsAddsThisFrame )
            {
            EntityWithList ent = new EntityWithList();
            ent.Entity = entity;
            ent.ListName = listName;

            m_entsAddsThisFrame.Add( ent );
            }
        }

        public void removeEntity( Entity entity )
        {
            lock ( m_entsRemovesThisFrame )
            {
                m_entsRemovesThisFrame.Add( entity );
            }
            // A remove after an add that is still queued wins: the entity is never added.
            lock ( m_entsAddsThisFrame )
            {
                m_entsAddsThisFrame.RemoveAll( e => e.Entity == entity );
            }
        }

        public void addGroundNode( GroundNode groundNode )
        {
            m_groundNodes.Add( groundNode );
        }

        public void addGroundLine( GroundLine groundLine )
        {
            m_groundLines.Add( groundLine );
        }

        public GroundLine getGroundLine( string name )
        {
            foreach ( GroundLine gl in m_groundLines )
            {
                if ( name == gl.Name )
                {
                    return gl;
                }
            }
            return null;
        }

        public GroundNode getGroundNode( string name )
        {
            foreach ( GroundNode ln in m_groundNodes )
            {
                if ( name == ln.Name )
                {
                    return ln;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first match in list creation order; an empty name is logged and gives null.
        /// </summary>
        public Entity getEntity( string name )
        {
            if ( name == "" )
            {
                Logger.Instance.log( "Error! Tried to call World::getEntity() with an empty string." );
                return null;
            }
            foreach ( EntityList el in m_entityLists )
            {
                Entity ret = el.getEntity( name );
                if ( ret != null )
                {
                    return ret;
                }
            }
            return null;
        }

        public List<GroundNode> getGroundNodes()
        {
            return m_groundNodes;
        }
        public List<GroundLine> getGroundLines()
        {
            return m_groundLines;
        }

        public EntityList getEnts( string listName )
        {
            foreach ( EntityList el in m_entityLists )
            {
                if ( el.Name == listName )
                {
                    return el;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on each call, so getNrOfEntities allocates and copies every entity.
        /// </summary>
        public List<Entity> getAllEnts()
        {
            List<Entity> allEnts = new List<Entity>();
            foreach ( EntityList el in m_entityLists )
            {
                // append
                allEnts.AddRange( el.getEnts() );
            }

            return allEnts;
        }

        public int getNrOfEntities()
        {
            return getAllEnts().Count;
        }
        public int getNrOfGroundLines()
        {
            return m_groundLines.Count;
        }
        public int getNrOfGroundNodes()
        {
            return m_groundNodes.Count;
        }

        /// <summary>
        /// Only nodes strictly closer than treshold and not flagged DeleteMe count. Example:
        /// threshold 20 with nodes at distances 5 and 12 returns the node at 5; if no node is under
        /// 20, the result is null.
        /// </summary>
        public GroundNode getClosestGroundNode( float x, float y, float treshold )
        {
            GroundNode gn = null;
            float lowestMeasure = treshold;

            foreach ( GroundNode ln in m_groundNodes )
            {
                float dist = (float)Math.Pow( Math.Pow( x - ln.X, 2 ) + Math.Pow( y - ln.Y, 2 ), 0.5 );
                if ( dist < lowestMeasure && !ln.DeleteMe )
                {
                    lowestMeasure = dist;
                    gn = ln;
                }
            }
            return gn;
        }

        /// <summary>
        /// Names come from current list positions, so after removals and a new call, a name like
        /// GroundNode3 can land on a different node.
        /// </summary>
        public void generateUniqueNames()
        {
            for ( int i = 0; i < m_groundNodes.Count; ++i )
            {
                m_groundNodes[ i ].Name = "GroundNode" + i.ToString();
            }
            for ( int i = 0; i < m_groundLines.Count; ++i )
            {
                m_groundLines[ i ].Name = "GroundLine" + i.ToString();
            }
            foreach ( EntityList el in m_entityLists )
            {
                el.setUniqueNames();
            }
        }

        /// <summary>
        /// Uses only the first list with the given name; an unknown name gives null.
        /// </summary>
        public MeasureData findClosest( string entityListName, Type type, Vector2 position, Entity ignoreThis )
        {
            foreach ( EntityList el in m_entityLists )
            {
                if ( el.Name == entityListName )
                {
                    return el.findClosest( type, position, ignoreThis );
                }
            }
            return null;
        }

        public void destroyAllOfType( Type type )
        {
            foreach ( EntityList el in m_entityLists )
            {
                el.destroyAllOfType( type );
            }
            // Running update with dt 0 applies the queued adds and removes now instead of in the
            // next frame; when not paused it also runs every update once with dt 0.
            update( 0 );
        }

        // ********************************************** FUNCTIONS WITH REALLY SHORT NAMES AND NO COMMENTS *************************************** //

        public float LeftBorder
        {
            get { return m_leftBorder; }
        }
        public float RightBorder
        {
            get { return m_rightBorder; }
        }
        public float TopBorder
        {
            get { return m_topBorder; }
        }
        public float BottomBorder
        {
            get { return m_bottomBorder; }
        }


        public Vector2 CenterOfTheWorld
        {
            get { return m_centerOfTheWorld; }
            set { m_centerOfTheWorld = value; }
        }
        public bool MusicIsOn
        {
            get { return m_musicIsOn; }
            set { m_musicIsOn = value; }
        }

        public void createEntityList( string name )
        {
            m_entityLists.Add( new EntityList( name ) );
        }

        /// <summary>
        /// An entity whose list name matches no list is not added anywhere.
        /// </summary>
        private void addEntityToList( EntityWithList e )
        {
            foreach ( EntityList el in m_entityLists )
            {
                if ( el.Name == e.ListName )
                {
                    el.add( e.Entity );
                    return;
                }
            }
            // could not find list
        }

        /// <summary>
        /// Calls remove on every list, since the queued entity does not record which list holds it.
        /// </summary>
        private void removeEntityFromList( Entity e )
        {
            foreach ( EntityList el in m_entityLists )
            {
                el.remove( e );
            }

        }

        private float m_debugTimer;
    }
}
