/*
 * Declares the particle kinds, a particle class and an engine class; every engine method body is
 * empty, so calls have no effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace tailcat
{
    public enum PTYPE { TAILHIT, JUMPON, SNOW, TAILGROW }

    public class Particle
    {
        private PTYPE type;
        public Particle() { }

    }

    public class ParticleEngine
    {
        public ParticleEngine() { }

        public void Update() { }

        public void AddParticle(PTYPE type, int startpos_X, int startpos_Y) { }

        public void DrawAllParticles() { }
    }
}
