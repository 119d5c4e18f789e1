/*
 * Single-instance overlay that fills the screen with the howToPlay_menu texture. It closes on A,
 * B, Back, Start, X or Y, playing a sound each time; directions fall through to the base's empty
 * hooks.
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
    public class MiniGameState_HowToPlay : MiniGameState
    {
        private Texture2D menu;
        private static MiniGameState_HowToPlay instance;
        /// <summary>
        /// Created on first request, and its texture loads then, through the base constructor.
        /// </summary>
        public static MiniGameState_HowToPlay GetInstance(Game1 game)
        {
            if (instance == null) instance = new
                MiniGameState_HowToPlay(game);
            return instance;
        }

        private MiniGameState_HowToPlay(Game1 game)
            : base(game)
        {
        }

        public override void customLoadContent()
        {
            menu = game.Content.Load<Texture2D>("Models/Menus/howToPlay_menu");
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void updateBackground(GameTime gameTime)
        {
            base.updateBackground(gameTime);
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Stretched to 1280×720; as with any SpriteBatch.Draw call, the caller must already
            // have begun the batch.
            spriteBatch.Draw(menu, new Rectangle(0, 0, 1280, 720), Color.White);
        }

        public override void PressB()
        {
            // Clears the overlay on whichever state is current rather than on a stored owner; a
            // null overlay is not reset.
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
        public override void PressBack()
        {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
        public override void PressOK()
        {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
        public override void PressOther()
        {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
        public override void PressStart()
        {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
    }
}
