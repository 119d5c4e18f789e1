/*
 * An immutable triangle of three vertices. The points are set only in the constructor and exposed
 * through getters, so they cannot change after construction.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
#endregion


namespace Avatar_SSBM
{
    public class Triangle
    {
        private Vector3 P0, P1, P2;

        public Triangle(Vector3 P0, Vector3 P1, Vector3 P2)
        {
            this.P0 = P0;
            this.P1 = P1;
            this.P2 = P2;
        }

        public Vector3 getP0() { return P0; }
        public Vector3 getP1() { return P1; }
        public Vector3 getP2() { return P2; }
    }
}
