/*
 * Runs the ground editor: each frame it turns mouse and keyboard input into edits of ground nodes
 * through the GroundPainter singleton, then steps the world, wind and help with the frame time.
 * The mouse position is converted to world coordinates once per frame and shared by selecting,
 * linking, Ctrl-drawing and dragging. Private latch flags turn held keys and buttons into single
 * actions, while keys without a latch act on every frame they are held. Saving and loading use
 * four fixed files under Content, and F1 or F3 names another state in ChangeToThisState.
 */
using System;
using PerfectGameEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace TheGame.Code.States
{
    class GroundEditState : State
    {
        private bool m_pPressed = false;
        private bool m_lPressed = false;
        /// <summary>
        /// Starts true, so a button already held when this state is entered does nothing; the first
        /// frame with both buttons up clears it and arms the next click. Left and right clicks
        /// share it, so holding one blocks the other's press action.
        /// </summary>
        private bool m_mouseButtonPressed = true;
        /// <summary>
        /// Set by a left click on a node; while it stays set, the selected node follows the mouse
        /// on each frame until both buttons are released.
        /// </summary>
        private bool m_moveSelectedNode = false;
        /// <summary>
        /// One latch covers F5 to F8 and the next one covers F9 to F12; each clears only when all
        /// four of its keys are up, so holding one key of a group and pressing another does
        /// nothing.
        /// </summary>
        private bool m_saveKeyPressed = false;
        private bool m_loadKeyPressed = false;

        #region State Members

        public override void enter(string creationString)
        {
            // Turns the stats display on; exit leaves it on.
            PerfectGame.m_showStats = true;
        }

        public override void exit()
        {
        }

        public override void update(float dt)
        {
            // Called at the start of every frame, before any input is handled.
            World.Instance.changeWaterLevelPhysics();

            float xPos = Mouse.GetState().X;
            float yPos = Mouse.GetState().Y;

            Vector2 mousePos = new Vector2(xPos, yPos);
            // The conversion uses the view as it stands before this frame's W, A, S, D or Home
            // camera moves, which come later in update.
            Vector2 positionInWorld = View.Instance.screenToWorldCoordinate(mousePos);

            // Lines drawn this frame are normal unless LeftAlt is held, which makes them spiky; both
            // linking and Ctrl-drawing use this type.
            GroundLine.LineType lineType = GroundLine.LineType.NORMAL;

            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyDown(Keys.LeftAlt))
            {
                lineType = GroundLine.LineType.SPIKY;
            }

            if (Mouse.GetState().LeftButton == ButtonState.Pressed && !m_mouseButtonPressed)
            {
                // Looks for the ground node nearest the cursor, passing 20 as the limit; a click
                // away from every node changes nothing, keeps the current selection and starts no
                // drag.
                GroundNode nodeToSelect = World.Instance.getClosestGroundNode(positionInWorld.X, positionInWorld.Y, 20);
                if (nodeToSelect != null)
                {
                    // With a node already selected and LeftControl held, the click links the
                    // selected node to the clicked one using this frame's line type instead of
                    // changing the selection; both paths start dragging.
                    if (GroundPainter.Instance.SelectedGroundNode != null && Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                    {
                        GroundPainter.Instance.linkGroundNodes(nodeToSelect, lineType);
                        m_moveSelectedNode = true;
                    }
                    else
                    {
                        GroundPainter.Instance.selectGroundNode(nodeToSelect);
                        m_moveSelectedNode = true;
                    }
                }
                m_mouseButtonPressed = true;
            }
            // Ctrl-drawing runs on every frame after a press while either button stays down, and
            // also on the frames after entering the state until both buttons are first seen up,
            // because the flag starts true.
            if (m_mouseButtonPressed)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                {
                    bool shouldAdd = false;
                    if (GroundPainter.Instance.SelectedGroundNode != null)
                    {
                        float lastX = GroundPainter.Instance.SelectedGroundNode.X;
                        float lastY = GroundPainter.Instance.SelectedGroundNode.Y;

                        float currentX = positionInWorld.X;
                        float currentY = positionInWorld.Y;

                        // Euclidean distance from the selected node to the cursor; for a node at
                        // (0, 0) and the cursor at (40, 50) it is the square root of 4100, about
                        // 64.03, which is over 64 and adds a node, while (40, 40) gives about 56.6
                        // and adds none.
                        float distance = (float)Math.Pow(Math.Pow(lastX - currentX, 2) + Math.Pow(lastY - currentY, 2), 0.5);

                        if (distance > 64)
                        {
                            shouldAdd = true;
                        }
                    }
                    else
                    {
                        // With nothing selected, a node is created at the cursor on this frame.
                        shouldAdd = true;
                    }
                    if (shouldAdd)
                    {
                        GroundPainter.Instance.createGroundNode(positionInWorld.X, positionInWorld.Y, lineType);
                    }
                }
            }
            // Runs after the Ctrl-drawing step, so in a frame where both apply, the move happens
            // after any node is created.
            if (m_moveSelectedNode)
            {
                GroundPainter.Instance.moveSelectedGroundNode(positionInWorld.X, positionInWorld.Y);
            }

            // A right click deselects and sets the shared latch, so it also blocks left clicks
            // until both buttons are released.
            if (Mouse.GetState().RightButton == ButtonState.Pressed && !m_mouseButtonPressed)
            {
                GroundPainter.Instance.deselectGroundNode();
                m_mouseButtonPressed = true;
            }
            // Both buttons must be up before the latch and the drag clear.
            if (Mouse.GetState().LeftButton == ButtonState.Released)
            {
                if (Mouse.GetState().RightButton == ButtonState.Released)
                {
                    m_mouseButtonPressed = false;
                    m_moveSelectedNode = false;
                }
            }
            // E and T have no latch: one new effect is added to the selected node on each frame
            // the key is held.
            if (keyboardState.IsKeyDown(Keys.E))
            {
                GroundNode selectedGroundNode = GroundPainter.Instance.SelectedGroundNode;
                if (selectedGroundNode != null)
                {
                    Earthquake earthquakeEffect = new Earthquake(selectedGroundNode, 5);
                    selectedGroundNode.addGroundEffect(earthquakeEffect);
                }
            }
            if (keyboardState.IsKeyDown(Keys.T))
            {
                GroundNode selectedGroundNode = GroundPainter.Instance.SelectedGroundNode;
                if (selectedGroundNode != null)
                {
                    RisingGround risingGroundEffect = new RisingGround(selectedGroundNode, 20, 5, 0);
                    selectedGroundNode.addGroundEffect(risingGroundEffect);
                }
            }
            // Checks run in order F5 to F8 and the first key found down sets the latch, so
            // pressing several in one frame saves only to the first of their files.
            if (keyboardState.IsKeyDown(Keys.F5) && !m_saveKeyPressed)
            {
                SaveManager.save("Content/save1.xml");
                m_saveKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F6) && !m_saveKeyPressed)
            {
                SaveManager.save("Content/save2.xml");
                m_saveKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F7) && !m_saveKeyPressed)
            {
                SaveManager.save("Content/save3.xml");
                m_saveKeyPressed = true;
            }
            if (keyboardState.IsKeyDown(Keys.F8) && !m_saveKeyPressed)
            {
                SaveManager.save("Content/save4.xml");
                m_saveKeyPressed = true;
            }
            if (!keyboardState.IsKeyDown(Keys.F5))
            {
                if (!keyboardState.IsKeyDown(Keys.F6))
                {
                    if (!keyboardState.IsKeyDown(Keys.F7))
                    {
                        if (!keyboardState.IsKeyDown(Keys.F8))
                        {
                            m_saveKeyPressed = false;
                        }
                    }
                }
            }

            // Loading follows the same pattern as saving, with F9 to F12 and the other latch.
            if (keyboardState.IsKeyDown(Keys.F9) && !m_loadKeyPressed)
            {
                SaveManager.load("Content/save1.xml");
                m_loadKeyPressed = true;
                
            }
            if (keyboardState.IsKeyDown(Keys.F10) && !m_loadKeyPressed)
            {
                SaveManager.load("Content/save2.xml");
                m_loadKeyPressed = true;

            }
            if (keyboardState.IsKeyDown(Keys.F11) && !m_loadKeyPressed)
            {
                SaveManager.load("Content/save3.xml");
                m_loadKeyPressed = true;

            }
            if (keyboardState.IsKeyDown(Keys.F12) && !m_loadKeyPressed)
            {
                SaveManager.load("Content/save4.xml");
                m_loadKeyPressed = true;

            }
            if (!keyboardState.IsKeyDown(Keys.F9))
            {
                if (!keyboardState.IsKeyDown(Keys.F10))
                {
                    if (!keyboardState.IsKeyDown(Keys.F11))
                    {
                        if (!keyboardState.IsKeyDown(Keys.F12))
                        {
                            m_loadKeyPressed = false;
                        }
                    }
                }
            }
            // Scatters ten grass nodes 10 to 29 units right and -20 to 19 units down from the
            // selected node. The X and Y offsets are read again from the selected node on each
            // pass. m_lPressed latches the key, so one press scatters once.
            if (keyboardState.IsKeyDown(Keys.L) && !m_lPressed)
            {
                if (GroundPainter.Instance.SelectedGroundNode != null)
                {
                    for( int i = 0; i < 10; i++ ) 
                    {
                        float nodeX = GroundPainter.Instance.SelectedGroundNode.X;
                        float nodeY = GroundPainter.Instance.SelectedGroundNode.Y;
                        int offsetX = Helper.random.Next(10,30);
                        int offsetY = Helper.random.Next(-20,20);
                        nodeX += offsetX;
                        nodeY += offsetY;
                        GroundPainter.Instance.createGroundNode(nodeX, nodeY, GroundLine.LineType.NORMAL);
                    }
                }
                m_lPressed = true;
            }
            if (!keyboardState.IsKeyDown(Keys.L))
                m_lPressed = false;

            // Delete, R, F1 and F3 have no latch and act on every frame the key is held.
            if (keyboardState.IsKeyDown(Keys.Delete))
            {
                GroundPainter.Instance.deleteSelectedGroundNode();
            }

            if (keyboardState.IsKeyDown(Keys.F1))
            {
                // Only sets the name of the next state; the rest of this update still runs for the
                // frame.
                ChangeToThisState = "TheGame.Code.States.PlayState";
            }

            if (keyboardState.IsKeyDown(Keys.F3))
            {
                ChangeToThisState = "TheGame.Code.States.EntityEditState";
            }

            

            if (keyboardState.IsKeyDown(Keys.R))
            {
                World.Instance.reset();
            }
            if (keyboardState.IsKeyDown(Keys.P) && !m_pPressed)
            {
                World.Instance.Paused = !World.Instance.Paused;
                m_pPressed = true;
            }
            if (keyboardState.IsKeyUp(Keys.P))
            {
                m_pPressed = false;
            }

            // Camera speed in world units per second, tripled while LeftControl is held; with dt
            // of 0.016 a key moves the view 16 units a frame, or 48 with Ctrl. Ctrl is the same
            // key that links and draws with the mouse.
            float speed = 1000;
            if (keyboardState.IsKeyDown(Keys.LeftControl))
            {
                speed = 3000;
            }
            if (keyboardState.IsKeyDown(Keys.W))
            {
                View.Instance.move(0, -speed * dt);
            }
            if (keyboardState.IsKeyDown(Keys.S))
            {
                View.Instance.move(0, speed * dt);
            }
            if (keyboardState.IsKeyDown(Keys.A))
            {
                View.Instance.move(-speed * dt, 0);
            }
            if (keyboardState.IsKeyDown(Keys.D))
            {
                View.Instance.move(speed * dt, 0);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Home))
            {
                View.Instance.setPosition(World.Instance.CenterOfTheWorld.X, World.Instance.CenterOfTheWorld.Y);
            }

            if (keyboardState.IsKeyDown(Keys.End))
            {
                // Scales only the time passed to the world, wind and help below; the camera moves
                // above already used the unscaled dt. With dt of 0.016 they advance 0.32 seconds.
                dt = dt * 20;
            }

            World.Instance.update(dt);

            Wind.Instance.update(dt);
            HelpManager.Instance.update(dt);
        }

        public override void render(float dt)
        {
            // Drawn in this order: world, sea, the painter's selection, then help.
            World.Instance.render(dt, true);

            Sea.Instance.render(dt);

            GroundPainter.Instance.drawSelection();

            

            HelpManager.Instance.render(dt);
        }

        #endregion
    }
}
