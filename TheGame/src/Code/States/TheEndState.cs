/*
 * Shows the closing screen over the running world, in one of two layouts chosen from the creation
 * string that enter receives, after enter has cleared the world and stopped the music. setup must
 * supply the sprite batch, content and sound bank before the first update or render, since both
 * use them. Each update advances world and wind, nudges the bloom exposure at random, keeps a wind
 * cue looping and, once the quit delay has passed, can send the game back to the start menu.
 */
namespace TheGame.Code.States
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using PerfectGameEngine;

    public class TheEndState : State
    {
        protected bool m_death;
        protected ContentManager m_contentManager;
        protected Cue m_bgSound;
        protected SoundBank m_soundBank;
        protected SpriteBatch m_spriteBatch;
        protected Texture2D m_theEnd;
        protected Texture2D m_butIsThereAWay;
        protected Texture2D m_secretMessage;
        private float m_quitTimer;

        public TheEndState()
        {
        }

        public override void enter(string creationString)
        {
            World.Instance.reset();
            // Only the exact string "Death" selects the death layout; any other value, including
            // null, shows the other one.
            if (creationString == "Death")
            {
                this.m_death = true;
            }
            else
            {
                this.m_death = false;
            }
            // Restarting the timer on each entry makes the quit delay apply every time the screen
            // is shown.
            this.m_quitTimer = 0f;
            World.Instance.m_music.Stop(AudioStopOptions.Immediate);
        }

        public override void exit()
        {
            base.CreationString = "Don't reset";
            // The wind cue stops with the screen; update starts a new one when it is shown again.
            if (this.m_bgSound != null)
            {
                this.m_bgSound.Stop(AudioStopOptions.Immediate);
                this.m_bgSound.Dispose();
                this.m_bgSound = null;
            }
        }

        public void setup(SpriteBatch spriteBatch, ContentManager contentManager, SoundBank soundBank)
        {
            this.m_spriteBatch = spriteBatch;
            this.m_contentManager = contentManager;
            this.m_soundBank = soundBank;
            this.m_theEnd = this.m_contentManager.Load<Texture2D>("TheEnd");
            this.m_butIsThereAWay = this.m_contentManager.Load<Texture2D>("ButIsThereAWay");
            this.m_secretMessage = this.m_contentManager.Load<Texture2D>("SecretMessage");
        }

        public override void update(float dt)
        {
            World.Instance.update(dt);
            Wind.Instance.update(dt);
            // Next(0, 2) returns 0 or 1, so each frame the exposure goes up by 1.5·dt or down by
            // 2.5·dt with equal chance.
            if (Helper.random.Next(0, 2) == 0)
            {
                BloomPostprocess.BloomComponent.Instance.exposureUp(dt * 1.5f);
            }
            else
            {
                BloomPostprocess.BloomComponent.Instance.exposureDown(dt * 2.5f);
            }
            this.m_quitTimer += dt;
            // Input is ignored until more than 5 units of accumulated dt have passed, so a press
            // carried over from play cannot skip the screen at once.
            if (((InputManager.B.JustPressed || InputManager.MenuKey.JustPressed) && (this.m_quitTimer > 5f)))
            {
                this.ChangeToThisState = "TheGame.Code.States.StartMenuState";
                this.m_soundBank.PlayCue("MenuClick3");
            }
            // A stopped cue is disposed and dropped, and the next update fetches and plays a fresh
            // one, which keeps the wind looping with one idle frame between plays.
            if (this.m_bgSound == null)
            {
                this.m_bgSound = this.m_soundBank.GetCue("Wind");
                this.m_bgSound.Play();
            }
            else if (this.m_bgSound.IsStopped)
            {
                this.m_bgSound.Dispose();
                this.m_bgSound = null;
            }
        }

        public override void render(float dt)
        {
            World.Instance.render(dt, false);
            if (this.m_death)
            {
                // Centred on screen: with a 1280-wide view and a 400-wide texture, x is 640 − 200
                // = 440.
                this.m_spriteBatch.Draw(this.m_theEnd, new Rectangle((View.Instance.Width / 2) - (this.m_theEnd.Width / 2), (View.Instance.Height / 2) - (this.m_theEnd.Height / 2), this.m_theEnd.Width, this.m_theEnd.Height), Microsoft.Xna.Framework.Color.White);
                // Anchored to the bottom-right corner with a 20-pixel margin from both edges.
                this.m_spriteBatch.Draw(this.m_butIsThereAWay, new Rectangle((View.Instance.Width - this.m_butIsThereAWay.Width) - 20, (View.Instance.Height - this.m_butIsThereAWay.Height) - 20, this.m_butIsThereAWay.Width, this.m_butIsThereAWay.Height), Microsoft.Xna.Framework.Color.White);
            }
            else
            {
                // The title's centre sits at a quarter of the view height, leaving room for the
                // message whose top edge is at 30 percent of the height.
                this.m_spriteBatch.Draw(this.m_theEnd, new Rectangle((View.Instance.Width / 2) - (this.m_theEnd.Width / 2), (View.Instance.Height / 4) - (this.m_theEnd.Height / 2), this.m_theEnd.Width, this.m_theEnd.Height), Microsoft.Xna.Framework.Color.White);
                this.m_spriteBatch.Draw(this.m_secretMessage, new Rectangle(View.Instance.Width / 2 - (this.m_secretMessage.Width / 2), (int)(View.Instance.Height * 0.3f), this.m_secretMessage.Width, this.m_secretMessage.Height), Microsoft.Xna.Framework.Color.White);
            }
        }
    }
}
