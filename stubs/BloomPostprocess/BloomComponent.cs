// Stand-in for the BloomPostprocess library's BloomComponent and BloomSettings as ManifestoGame and
// the states call them: a DrawableGameComponent holding its settings and an exposure that
// exposureUp/exposureDown move. No shader: it draws nothing, so the picture is the game's own.
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    public class BloomSettings
    {
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings(),
            new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings(), new BloomSettings(),
        };
    }

    public class BloomComponent : DrawableGameComponent
    {
        private static BloomComponent s_instance;
        private float m_exposure = 1.0f;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public static BloomComponent Instance
        {
            get { return s_instance; }
        }

        public static void setup(Game game)
        {
            s_instance = new BloomComponent(game);
        }

        public BloomSettings Settings { get; set; }

        public void exposureUp(float amount)
        {
            m_exposure += amount;
        }

        public void exposureDown(float amount)
        {
            m_exposure -= amount;
        }
    }
}
