/*
 * Turns the keyboard into per-control press states for the game. A lazily created single instance
 * holds the key bound to each of nine controls. Its update method, run once per frame, polls the
 * keyboard for each binding and rewrites one shared InputState object per control. Those
 * InputState objects are static and handed out by static properties, so game code reads them
 * without going through the instance, but they only change when Instance.update() is called.
 * JustPressed compares against the state left by the previous update call, so update should run
 * exactly once per frame.
 */
using Microsoft.Xna.Framework.Input;

namespace PerfectGameEngine
{
    public sealed class InputManager
    {
        /// <summary>
        /// Stays null until the Instance getter first runs; the constructor is private, so that
        /// getter is the only way to create it.
        /// </summary>
        private static InputManager m_instance;

        // It's his thingy that stores input state at an object.
        public class InputState
        {
            /// <summary>
            /// Mirrors whether the bound key was held at the last update call.
            /// </summary>
            public bool IsDown;
            /// <summary>
            /// True only for the single update in which the key went from up to down; holding it
            /// across three updates gives true, false, false.
            /// </summary>
            public bool JustPressed;
        }

        // The directional inputs.
        private static InputState m_up = new InputState();
        private static InputState m_left = new InputState();
        private static InputState m_right = new InputState();
        private static InputState m_down = new InputState();

        // The three action buttons.
        private static InputState m_a = new InputState();
        private static InputState m_b = new InputState();
        private static InputState m_c = new InputState();

        // There jump button.
        private static InputState m_jumpKey = new InputState();

        // The menu button.
        private static InputState m_menuKey = new InputState();

        // A variable for each control to store what key is mapped to it.
        private Keys m_userDefinedUp;
        private Keys m_userDefinedDown;
        private Keys m_userDefinedLeft;
        private Keys m_userDefinedRight;

        private Keys m_userDefinedA;
        private Keys m_userDefinedB;
        private Keys m_userDefinedC;

        private Keys m_userDefinedJumpKey;
        private Keys m_userDefinedMenuKey;
        
        /// <summary>
        /// Sets the default bindings; nothing in this class changes them afterward, so each control
        /// keeps these keys for the life of the program.
        /// </summary>
        private InputManager()
        {
            m_userDefinedUp = Keys.Up;
            m_userDefinedDown = Keys.Down;
            m_userDefinedLeft = Keys.Left;
            m_userDefinedRight = Keys.Right;

            m_userDefinedJumpKey = Keys.Space;
            // A is bound to the same key as the down direction, so one press updates both m_down
            // and m_a in the same update with identical values.
            m_userDefinedA = Keys.Down;
            m_userDefinedB = Keys.Enter;
            m_userDefinedC = Keys.Home;
            m_userDefinedMenuKey = Keys.Escape;
        }

        // The singleton design pattern.
        public static InputManager Instance
        {
            get
            {
                // Created on first access, so the bindings are in place before any update call
                // made through Instance.
                if (m_instance == null)
                {
                    m_instance = new InputManager();
                }
                return m_instance;
            }
        }

        /* This method is to be called each frame to ensure
         * that the local InputState:s are up to date.
        */
        public void update()
        {
            #region Jump Key

            // Each region below repeats the same edge detection for one control, and each takes
            // its own keyboard snapshot.
            KeyboardState jumpKeyState = Keyboard.GetState();
            if (jumpKeyState.IsKeyDown(m_userDefinedJumpKey))
            {
                // The previous frame's IsDown must be read before it is overwritten at the end of
                // this branch; setting IsDown first would leave JustPressed always false.
                if (m_jumpKey.IsDown == false)
                {
                    m_jumpKey.JustPressed = true;
                }
                else
                {
                    // The key was already down at the last update, so this is a hold rather than a
                    // new press.
                    m_jumpKey.JustPressed = false;
                }
                m_jumpKey.IsDown = true;
            }
            else
            {
                // Releasing clears both flags, so the next press counts as fresh and sets
                // JustPressed again.
                m_jumpKey.IsDown = false;
                m_jumpKey.JustPressed = false;
            }
            #endregion

            #region Up

            // Same pattern for the up direction: JustPressed is set once per press, and IsDown
            // stays true while the key is held.
            KeyboardState upKeyState = Keyboard.GetState();
            if (upKeyState.IsKeyDown(m_userDefinedUp))
            {
                if (m_up.IsDown == false)
                {
                    m_up.JustPressed = true;
                }
                else
                {
                    m_up.JustPressed = false;
                }
                m_up.IsDown = true;
            }
            else
            {
                m_up.IsDown = false;
                m_up.JustPressed = false;
            }
            #endregion

            #region Down

            // By default this reads the same key as region A, so both regions see the same result.
            KeyboardState downKeyState = Keyboard.GetState();
            if (downKeyState.IsKeyDown(m_userDefinedDown))
            {
                if (m_down.IsDown == false)
                {
                    m_down.JustPressed = true;
                }
                else
                {
                    m_down.JustPressed = false;
                }
                m_down.IsDown = true;
            }
            else
            {
                m_down.IsDown = false;
                m_down.JustPressed = false;
            }
            #endregion

            #region Left

            KeyboardState leftKeyState = Keyboard.GetState();
            if (leftKeyState.IsKeyDown(m_userDefinedLeft))
            {
                if (m_left.IsDown == false)
                {
                    m_left.JustPressed = true;
                }
                else
                {
                    m_left.JustPressed = false;
                }
                m_left.IsDown = true;
            }
            else
            {
                m_left.IsDown = false;
                m_left.JustPressed = false;
            }
            #endregion

            #region Right

            KeyboardState rightKeyState = Keyboard.GetState();
            if (rightKeyState.IsKeyDown(m_userDefinedRight))
            {
                if (m_right.IsDown == false)
                {
                    m_right.JustPressed = true;
                }
                else
                {
                    m_right.JustPressed = false;
                }
                m_right.IsDown = true;
            }
            else
            {
                m_right.IsDown = false;
                m_right.JustPressed = false;
            }
            #endregion

            #region A

            // A uses the same pattern, here driven by the key bound in the constructor.
            KeyboardState keyStateA = Keyboard.GetState();
            if (keyStateA.IsKeyDown(m_userDefinedA))
            {
                if (m_a.IsDown == false)
                {
                    m_a.JustPressed = true;
                }
                else
                {
                    m_a.JustPressed = false;
                }
                m_a.IsDown = true;
            }
            else
            {
                m_a.IsDown = false;
                m_a.JustPressed = false;
            }
            #endregion

            #region B

            KeyboardState keyStateB = Keyboard.GetState();
            if (keyStateB.IsKeyDown(m_userDefinedB))
            {
                if (m_b.IsDown == false)
                {
                    m_b.JustPressed = true;
                }
                else
                {
                    m_b.JustPressed = false;
                }
                m_b.IsDown = true;
            }
            else
            {
                m_b.IsDown = false;
                m_b.JustPressed = false;
            }
            #endregion

            #region C

            KeyboardState keyStateC = Keyboard.GetState();
            if (keyStateC.IsKeyDown(m_userDefinedC))
            {
                if (m_c.IsDown == false)
                {
                    m_c.JustPressed = true;
                }
                else
                {
                    m_c.JustPressed = false;
                }
                m_c.IsDown = true;
            }
            else
            {
                m_c.IsDown = false;
                m_c.JustPressed = false;
            }
            #endregion            

            #region Menu Key

            // The menu key uses the same pattern, so a check on JustPressed fires once per press
            // even while the key stays held.
            KeyboardState menuKeyState = Keyboard.GetState();
            if (menuKeyState.IsKeyDown(m_userDefinedMenuKey))
            {
                if (m_menuKey.IsDown == false)
                {
                    m_menuKey.JustPressed = true;
                }
                else
                {
                    m_menuKey.JustPressed = false;
                }
                m_menuKey.IsDown = true;
            }
            else
            {
                m_menuKey.IsDown = false;
                m_menuKey.JustPressed = false;
            }
            #endregion
        }

        #region Properties

        /// <summary>
        /// Each property hands out the shared object itself, so a caller that keeps the reference
        /// sees later updates without reading the property again.
        /// </summary>
        public static InputState Jump
        {
            get
            {
                return m_jumpKey;
            }
        }

        public static InputState Up
        {
            get
            {
                return m_up;
            }
        }

        public static InputState Down
        {
            get
            {
                return m_down;
            }
        }

        public static InputState Left
        {
            get
            {
                return m_left;
            }
        }

        public static InputState Right
        {
            get
            {
                return m_right;
            }
        }

        public static InputState A
        {
            get
            {
                return m_a;
            }
        }

        public static InputState B
        {
            get
            {
                return m_b;
            }
        }

        public static InputState C
        {
            get
            {
                return m_c;
            }
        }

        /// <summary>
        /// Being static, these can be read before Instance is touched; until update has run, both
        /// flags read false.
        /// </summary>
        public static InputState MenuKey
        {
            get
            {
                return m_menuKey;
            }
        }



        #endregion

    }
}
