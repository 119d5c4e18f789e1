/*
 * A base class for stage data, whose subclasses fill in fields and override the hooks. FPSCamera
 * reads CameraBounds as the minimum X, maximum X, maximum Y and minimum Y for the camera's target
 * center.
 */
#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
#endregion
namespace Avatar_SSBM
{
    public class Level
    {
        /// <summary>
        /// The 4 sets only the initial capacity, so the list starts empty.
        /// </summary>
        public List<Vector3> SpawnLocations = new List<Vector3>(4);
        public Vector4 CameraBounds = new Vector4(0, 0, 0, 0);
        public Vector4 PlayerBounds = new Vector4(0, 0, 0, 0);
        
        public Vector4 Lighting_AmbientColour = new Vector4(0, 0, 0, 0);
        public float Lighting_AmbientIntensity = 0;
        
        public Vector4 Lighting_DiffuseColour = new Vector4(0, 0, 0, 0);
        public Vector3 Lighting_DiffuseDirection = new Vector3(0, 0, 0);
        public float Lighting_DiffuseIntensity = 0;

        public string Music = "Silence";

        /// <summary>
        /// These virtual calls run inside the base constructor, so a subclass override runs before
        /// that subclass's own constructor body.
        /// </summary>
        public Level()
        {
            customLoadContent();
            populateLevel();
        }

        public virtual void customLoadContent() { }
        
        public virtual void populateLevel() { }

        public virtual void customUpdate(GameTime gameTime) { }

        public virtual void customDraw(SpriteBatch spriteBatch) { }
    }
}
