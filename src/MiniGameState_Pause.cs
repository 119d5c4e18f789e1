/*
 * Single-instance pause overlay that dims the screen and shows the paused_menu texture. Start
 * closes it and Back leaves for character select, each with a sound; A, B, X, Y and the directions
 * do nothing.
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
    public class MiniGameState_Pause : MiniGameState
    {
        private Texture2D menu;
        private static MiniGameState_Pause instance;
        public static MiniGameState_Pause GetInstance(Game1 game)
        {
            if (instance == null) instance = new
                MiniGameState_Pause(game);
            return instance;
        }

        private MiniGameState_Pause(Game1 game)
            : base(game)
        {
        }

        public override void customLoadContent()
        {
            menu = game.Content.Load<Texture2D>("Models/Menus/paused_menu");
        }

        public override void Reset()
        {
            // Reset runs each time SetMiniState installs this overlay, so opening it calls
            // StopAllRumbles.
            MIRIZORumbleEngine.GetInstance().StopAllRumbles();
            base.Reset();
        }

        public override void updateBackground(GameTime gameTime)
        {
            base.updateBackground(gameTime);
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // A black fill at alpha 100 of 255 (about 39%) over the full 1280×720 area dims the
            // screen, then the menu is drawn at the origin with alpha 200.
            spriteBatch.Draw(game.Empty, new Rectangle(0, 0, 1280, 720),
                new Color(0, 0, 0, 100));

            spriteBatch.Draw(menu, Vector2.Zero,new Color(255, 255, 255, 200
                    ));
        }

        public override void PressStart()
        {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }


        public override void PressBack()
        {
            // Switches the whole GameState rather than only clearing the overlay.
            game.ChangeGameState(GameState_CharSelect.GetInstance(game));
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
    }
}
