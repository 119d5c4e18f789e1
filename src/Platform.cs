/*
 * Static Entity3D with an empty update and draw, so it gets no gravity, movement, collision pass
 * of its own or cube draw, but keeps its bounding box for other entities' collision checks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Avatar_SSBM
{
    public class Platform : Entity3D
    {
        public Platform(Vector3 position, Model model, Vector3 dimensions, Texture2D texture, Game1 game) :
                 base(position, model, dimensions, texture, game)
        { }

        public override void customUpdate(GameTime gameTime)
        {

        }

        public override void customDraw()
        {

        }
    }
}
