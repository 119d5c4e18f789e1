using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_SSBM
{
    /// <summary>
    /// A pooled particle: a camera-facing quad showing one 0.25 x 0.25 cell of a particle sheet.
    /// It holds its alpha for its lifespan, then fades a step each update until it dies. Sorted far
    /// to near from Game1.Camera, so ParticleFactory.SortParticles gives the draw order.
    /// </summary>
    public class PointSprite : IComparable<PointSprite>
    {
        private const float CELL_SIZE = 0.25f;

        // The diffuse sheet with the alpha sheet's red channel as its transparency, merged once
        // per diffuse sheet, since no shader can be built to read the two apart.
        private static Dictionary<Texture2D, Texture2D> mergedSheets = new Dictionary<Texture2D, Texture2D>();
        private static BasicEffect effect;
        private static VertexPositionTexture[] quad = new VertexPositionTexture[4];

        private Game1 game;
        public bool Alive = false;

        private Vector3 position, velocity, size;
        private Texture2D texture;
        private Vector2 cell;
        private float alpha, fade, growth, rotation, spin;
        private int lifespan;

        public PointSprite(Game1 game)
        {
            this.game = game;
        }

        /// <summary>
        /// Size is in world units, velocity in units per update, growth a scale per update,
        /// rotation and spin in radians, lifespan in milliseconds before the fade starts.
        /// </summary>
        public void SetParameters(Vector3 position, Texture2D diffuse, Texture2D alphaSheet, float alpha, float fade,
            Vector3 size, float growth, float rotation, int spin, int lifespan, Vector2 cell, Vector3 velocity)
        {
            this.position = position;
            texture = GetMergedSheet(diffuse, alphaSheet);
            this.alpha = alpha;
            this.fade = fade;
            this.size = size;
            this.growth = growth;
            this.rotation = rotation;
            this.spin = spin;
            this.lifespan = lifespan;
            this.cell = cell;
            this.velocity = velocity;
            Alive = true;
        }

        private Texture2D GetMergedSheet(Texture2D diffuse, Texture2D alphaSheet)
        {
            Texture2D merged;
            if (mergedSheets.TryGetValue(diffuse, out merged))
                return merged;

            Color[] colours = new Color[diffuse.Width * diffuse.Height];
            Color[] alphas = new Color[alphaSheet.Width * alphaSheet.Height];
            diffuse.GetData(colours);
            alphaSheet.GetData(alphas);
            for (int i = 0; i < colours.Length && i < alphas.Length; i++)
                colours[i].A = alphas[i].R;

            merged = new Texture2D(game.GraphicsDevice, diffuse.Width, diffuse.Height);
            merged.SetData(colours);
            mergedSheets[diffuse] = merged;
            return merged;
        }

        public void customUpdate(GameTime gameTime)
        {
            if (!Alive) return;

            position += velocity;
            size *= growth;
            rotation += spin;

            if (lifespan > 0)
                lifespan -= gameTime.ElapsedGameTime.Milliseconds;
            else
            {
                alpha -= fade;
                if (alpha <= 0)
                {
                    alpha = 0;
                    Alive = false;
                }
            }
        }

        public void customDraw()
        {
            if (!Alive) return;

            GraphicsDevice device = game.GraphicsDevice;
            if (effect == null)
            {
                effect = new BasicEffect(device);
                effect.TextureEnabled = true;
                effect.LightingEnabled = false;
            }

            quad[0] = new VertexPositionTexture(new Vector3(-0.5f, 0.5f, 0), cell);
            quad[1] = new VertexPositionTexture(new Vector3(0.5f, 0.5f, 0), cell + new Vector2(CELL_SIZE, 0));
            quad[2] = new VertexPositionTexture(new Vector3(-0.5f, -0.5f, 0), cell + new Vector2(0, CELL_SIZE));
            quad[3] = new VertexPositionTexture(new Vector3(0.5f, -0.5f, 0), cell + new Vector2(CELL_SIZE, CELL_SIZE));

            effect.Texture = texture;
            effect.Alpha = alpha;
            effect.World = Matrix.CreateScale(size.X, size.Y, 1) * Matrix.CreateRotationZ(rotation) *
                Matrix.CreateBillboard(position, Game1.Camera.Position, Game1.Camera.Up, Game1.Camera.Forward);
            effect.View = Game1.Camera.ViewMatrix;
            effect.Projection = Game1.Camera.ProjectionMatrix;

            // Read the depth of the scene but don't write it, so overlapping sprites all show.
            device.BlendState = BlendState.NonPremultiplied;
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.LinearClamp;

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
        }

        /// <summary>
        /// Farther from the camera sorts first.
        /// </summary>
        public int CompareTo(PointSprite other)
        {
            return Vector3.DistanceSquared(other.position, Game1.Camera.Position)
                .CompareTo(Vector3.DistanceSquared(position, Game1.Camera.Position));
        }
    }
}
