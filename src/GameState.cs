/*
 * Base for a top-level screen. It keeps the game reference and an optional MiniGameState overlay,
 * and Reset restarts the screen's music and drops any overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Avatar_SSBM
{
    public class GameState
    {
        protected string menuMusic = "Silence";

        protected Game1 game;

        MiniGameState currentMiniState;
        public MiniGameState CurrentMiniState
        {
            get { return currentMiniState; }
        }

        public GameState(Game1 game)
        {
            this.game = game;
            // Runs after game is set, so overrides can load through it; the body of a subclass
            // constructor has not run yet at this point.
            customLoadContent();
        }

        public void SetMiniState(MiniGameState newMiniState)
        {
            // Setting the same overlay again does nothing, so it is not reset twice; a new
            // non-null overlay is reset before it becomes current.
            if (newMiniState == currentMiniState) return;
            if (newMiniState != null) newMiniState.Reset();
            currentMiniState = newMiniState;
        }

        public virtual void customLoadContent()
        {
        }

        public virtual void Reset()
        {
            MIRIZOAudioEngine.GetInstance().PlayMusic(menuMusic);
            SetMiniState(null);
        }

        public virtual void customUpdate(GameTime gameTime)
        {
        }

        public virtual void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }
    }
}
