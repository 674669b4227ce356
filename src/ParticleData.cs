/*
 * Holds one explosion particle's spawn values plus the position, scale and color recomputed from
 * its age.
 */
using Microsoft.Xna.Framework;

namespace Cave
{
    public struct ParticleData
    {
        public float BirthTime;
        public float MaxAge;
        public Vector2 OrginalPosition;
        public Vector2 Accelaration;
        public Vector2 Direction;
        public Vector2 Position;
        public float Scaling;
        public Color ModColor;

    }
}
