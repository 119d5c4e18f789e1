/*
 * A platform type whose update and draw overrides are empty and do not call the base. As a result,
 * Platform's per-frame behaviour and rendering are skipped for these objects.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
#endregion
namespace Avatar_SSBM
{
    public class PassThruPlatform : Platform
    {
        public PassThruPlatform(Vector3 position,Model model,Vector3 dimensions,Texture2D texture,Game1 game)
            :base(position,model,dimensions,texture,game) {
        }
        public override void customUpdate(GameTime gameTime)
        {
            
        }
        public override void customDraw()
        {

        }
    }
}
