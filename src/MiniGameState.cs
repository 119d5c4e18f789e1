/*
 * Base for overlay menus shown over a GameState. Each update reads the current and previous states
 * of all four gamepads from game, turns fresh presses into calls to empty virtual hooks that
 * subclasses override, then calls updateBackground. Any pad can drive the menu. The loop keeps
 * dispatching to this instance for the remaining pads in that update, even after a hook has
 * replaced the overlay.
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
    public class MiniGameState
    {
        /// <summary>
        /// A stick axis counts as a direction only on the update it crosses this value: Y going
        /// from 0.3 to 0.6 fires MoveUp once, and holding it at 0.8 fires nothing more.
        /// </summary>
        private const float MENU_THUMBSTICK_THRESHHOLD = .5f;

        protected string menuMusic = "Silence";

        protected Game1 game;

        public MiniGameState(Game1 game)
        {
            this.game = game;
            // As in GameState, content loads from the base constructor, after game is assigned.
            customLoadContent();
        }

        public virtual void customLoadContent()
        {
        }

        public void customUpdate(GameTime gameTime)
        {
            for (int i = 0; i <= 3; i++) processInput((PlayerIndex)i);
            updateBackground(gameTime);
        }

        void processInput(PlayerIndex index)
        {
            GamePadState gps;
            GamePadState pgps;
            switch (index)
            {
                // Sharing the PlayerIndex.One branch with default keeps gps and pgps definitely
                // assigned on every path.
                default:
                case PlayerIndex.One:
                    gps = game.Gps1;
                    pgps = game.Pgps1;
                    break;

                case PlayerIndex.Two:
                    gps = game.Gps2;
                    pgps = game.Pgps2;
                    break;

                case PlayerIndex.Three:
                    gps = game.Gps3;
                    pgps = game.Pgps3;
                    break;

                case PlayerIndex.Four:
                    gps = game.Gps4;
                    pgps = game.Pgps4;
                    break;
            }

            // A button fires only on the update it changes to Pressed, so holding it gives one
            // call; the hooks run in this order, OK first and directions last.
            if (gps.Buttons.A == ButtonState.Pressed && pgps.Buttons.A != ButtonState.Pressed) PressOK();
            // X and Y share PressOther, and the || means pressing both together still gives one
            // call.
            if ((gps.Buttons.X == ButtonState.Pressed && pgps.Buttons.X != ButtonState.Pressed) ||
                (gps.Buttons.Y == ButtonState.Pressed && pgps.Buttons.Y != ButtonState.Pressed)) PressOther();
            if (gps.Buttons.B == ButtonState.Pressed && pgps.Buttons.B != ButtonState.Pressed) PressB();
            if (gps.Buttons.Back == ButtonState.Pressed && pgps.Buttons.Back != ButtonState.Pressed) PressBack();
            if (gps.Buttons.Start == ButtonState.Pressed && pgps.Buttons.Start != ButtonState.Pressed) PressStart();
            if ((gps.DPad.Up == ButtonState.Pressed && pgps.DPad.Up != ButtonState.Pressed) ||
                (gps.ThumbSticks.Left.Y >= MENU_THUMBSTICK_THRESHHOLD &&
                pgps.ThumbSticks.Left.Y < MENU_THUMBSTICK_THRESHHOLD)) MoveUp();
            if ((gps.DPad.Down == ButtonState.Pressed && pgps.DPad.Down != ButtonState.Pressed) ||
                (gps.ThumbSticks.Left.Y <= -MENU_THUMBSTICK_THRESHHOLD &&
                pgps.ThumbSticks.Left.Y > -MENU_THUMBSTICK_THRESHHOLD)) MoveDown();
            if ((gps.DPad.Left == ButtonState.Pressed && pgps.DPad.Left != ButtonState.Pressed) ||
                (gps.ThumbSticks.Left.X <= -MENU_THUMBSTICK_THRESHHOLD &&
                pgps.ThumbSticks.Left.X > -MENU_THUMBSTICK_THRESHHOLD)) MoveLeft();
            if ((gps.DPad.Right == ButtonState.Pressed && pgps.DPad.Right != ButtonState.Pressed) ||
                (gps.ThumbSticks.Left.X >= MENU_THUMBSTICK_THRESHHOLD &&
                pgps.ThumbSticks.Left.X < MENU_THUMBSTICK_THRESHHOLD)) MoveRight();
        }
        /// <summary>
        /// customUpdate is not virtual, so subclasses add per-frame work here.
        /// </summary>
        public virtual void updateBackground(GameTime gameTime)
        {
        }

        public virtual void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }

        public virtual void MoveUp() { }
        public virtual void MoveDown() { }
        public virtual void MoveLeft() { }
        public virtual void MoveRight() { }

        public virtual void PressOK() { }
        public virtual void PressB() { }
        public virtual void PressBack() { }
        public virtual void PressStart() { }
        public virtual void PressOther() { }

        public virtual void Reset() { }
    }
}
