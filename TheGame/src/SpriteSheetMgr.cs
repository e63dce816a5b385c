using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace TheGame
{
    /// <summary>
    /// Singleton that builds the game's sprite sheets from Content. Signs holds the nine help
    /// pictures side by side in the texture "HelpSigns", each 200x308, the size HelpManager draws.
    /// </summary>
    public class SpriteSheetMgr
    {
        private static SpriteSheetMgr m_instance;
        private SpriteSheet m_signs;

        private SpriteSheetMgr()
        { }

        public static SpriteSheetMgr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SpriteSheetMgr();
                }
                return m_instance;
            }
        }

        public void setup(ContentManager contentManager)
        {
            string[] signNames = { "HelpGohome", "HelpJump", "HelpWalk", "HelpFly", "HelpPickup", "HelpEat", "HelpThrow", "HelpEnter", "HelpTurnCrank" };
            m_signs = new SpriteSheet(contentManager.Load<Texture2D>("HelpSigns"));
            for (int i = 0; i < signNames.Length; i++)
            {
                m_signs.AddSourceRectangle(signNames[i], new Rectangle(i * 200, 0, 200, 308));
            }
        }

        public SpriteSheet Signs
        {
            get { return m_signs; }
        }
    }
}
