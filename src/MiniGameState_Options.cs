/*
 * Options overlay that runs as a mini-state on top of the current game state and offers three
 * rows: sound-effect volume, music volume, and a row that closes the menu. A single shared
 * instance is created lazily and reused, so the selected row carries over between openings unless
 * Reset is called. Up and down move a clamped selection. Left and right change the static Game1
 * volume values and pass them to the audio engine scaled by 0.1. Back or B closes the menu from
 * any row, and OK closes it only from the last row.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Avatar_SSBM
{
    /// <summary>
    /// This game state is for the options menu
    /// </summary>
    public class MiniGameState_Options : MiniGameState
    {
        #region Fields and Properties
        private static MiniGameState_Options instance;
        /// <summary>
        /// Creates the instance on the first call only; later calls ignore the game argument and
        /// return the existing object.
        /// </summary>
        public static MiniGameState_Options GetInstance(Game1 game)
        {
            if (instance == null)
                instance = new MiniGameState_Options(game);
            return instance;
        }

        Texture2D menu, selector;

        int itemSelected = 1;
        /// <summary>
        /// Clamps the selection to rows 0 to 2, so MoveUp on row 0 or MoveDown on row 2 leaves it
        /// in place while still playing the move sound.
        /// </summary>
        public int ItemSelected
        {
            get { return itemSelected; }
            set
            {
                itemSelected = value;
                if (itemSelected < 0)
                    itemSelected = 0;
                if (itemSelected > 2)
                    itemSelected = 2;
            }
        }
        #endregion

        private MiniGameState_Options(Game1 game) : base(game)
		{

		}

        public override void customLoadContent()
        {
            menu = game.Content.Load<Texture2D>("Models/Menus/options_menu");
            selector = game.Content.Load<Texture2D>("Models/Menus/selector");
        }

        public override void Reset()
        {
            // Reset puts the selection on the first row, whereas a freshly created instance starts
            // on row 1.
            ItemSelected = 0;
            base.Reset();
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // A translucent black fill over the whole 1280 by 720 screen darkens the state
            // underneath before the menu is drawn.
            spriteBatch.Draw(game.Empty, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0, 100));

            spriteBatch.Draw(menu, new Vector2(0, 0), Color.White);
            // Rows are 72 pixels apart starting at y 284, so row 2 puts the selector at y 428.
            spriteBatch.Draw(selector, new Vector2(230, 284 + (itemSelected * 72)), Color.White);
            // Each volume step widens a bar by 50 pixels, so a volume of 4 gives a 200-pixel bar;
            // the music bar uses the same scale one row lower.
            spriteBatch.Draw(game.Empty, new Rectangle(487, 297, 50 * Game1.SFXVolume, 50), Color.White);
            spriteBatch.Draw(game.Empty, new Rectangle(487, 369, 50 * Game1.MusicVolume, 50), Color.White);

        }

        public override void PressBack()
        {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }
        public override void PressB() {
            game.CurrentState.SetMiniState(null);
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
        }

        public override void PressOK()
        {
            // Only the last row acts on OK; the two volume rows change through left and right
            // instead.
            switch (ItemSelected)
            {
                case 0: break;
                case 1: break;
                case 2:
                    game.CurrentState.SetMiniState(null);
                    MIRIZOAudioEngine.GetInstance().PlaySound("menu_OK");
                    break;
            }
        }

        public override void MoveUp()
        {
            ItemSelected--;
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
        }
        public override void MoveDown()
        {
            ItemSelected++;
            MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
        }
        public override void MoveLeft()
        {
            switch (ItemSelected)
            {
                case 0:
                    Game1.SFXVolume--;
                    // The engine receives a tenth of the stored value, so a volume of 7 is passed
                    // as 0.7; the impact sound then plays so the new level can be heard at once.
                    MIRIZOAudioEngine.GetInstance().SetSFXVolume(Game1.SFXVolume*0.1f);
                    MIRIZOAudioEngine.GetInstance().PlaySound("impact");
                    break;
                case 1:
                    Game1.MusicVolume--;
                    MIRIZOAudioEngine.GetInstance().SetMusicVolume(Game1.MusicVolume * 0.1f);
                    break;
                case 2: break;
            }
        }
        public override void MoveRight()
        {
            // Mirrors MoveLeft with the opposite step; on the last row left and right do nothing.
            switch (ItemSelected)
            {
                case 0:
                    Game1.SFXVolume++;
                    MIRIZOAudioEngine.GetInstance().SetSFXVolume(Game1.SFXVolume*0.1f);
                    MIRIZOAudioEngine.GetInstance().PlaySound("impact");
                    break;
                case 1:
                    Game1.MusicVolume++;
                    MIRIZOAudioEngine.GetInstance().SetMusicVolume(Game1.MusicVolume * 0.1f);
                    break;
                case 2: break;
            }
        }

    }
}
