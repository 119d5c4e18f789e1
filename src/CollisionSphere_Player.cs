using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
using CustomAvatarAnimation;

namespace Avatar_SSBM
{
    /// <summary>
    /// A collision sphere attached to one of the player's bones,
    /// used as the area where the player can be hit.
    /// </summary>
    public class CollisionSphere_Player : CollisionSphere
    {
        public CollisionSphere_Player(int radius, float offset, string boneName, Player owner, Game1 game) : base(radius, offset, boneName, owner, game)
        {
            // Hurt spheres are drawn yellow in debug view.
            Colour = Color.Yellow;
        }
    }
}
