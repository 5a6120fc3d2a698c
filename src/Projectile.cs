/*
 * Ends a projectile's reach once it is farther than maxDist from its start X: past that point
 * collision is off and it is neither visible nor drawn. start is the spawn X, changed by setStart
 * or by any write to PosX through this type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace tailcat
{
    public class Projectile : GameObject
    {


        protected Texture2D m_sprite;
        protected float maxDist, start;

        public Projectile(int startX, int startY, int sizeX, int sizeY, string name, string fileName) 
            : this(float.MaxValue, startX, startY, sizeX, sizeY, name, fileName)
        {
        }
        public Projectile(float maxDist, int startX, int startY, int sizeX, int sizeY, string name, string fileName)
            : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            start = startX;
            this.maxDist = maxDist;
        }

        public void setStart(float start)
        {
            this.start = start;
        }

        public override void update(GameTime gt)
        {
            // With maxDist 300 and start 100, at PosX 400 the distance is exactly 300, so
            // collision turns off while the sprite still draws. At 401 it is hidden as well. The
            // default maxDist of float.MaxValue never runs out.
            setCollisionOn(Math.Abs(PosX - start) < maxDist);
            if (Math.Abs(PosX - start) > maxDist)
            {
                setVisible(false);
            }
        }

        public override void draw(SpriteBatch sb, Camera cam, GameTime gt)
        {
            if (Math.Abs(PosX - start) > maxDist)
                return;
            if (isFacingRight())
            {
                sb.Draw(m_sprite, cam.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()), Color.White);
            }
            else
            {
                sb.Draw(m_sprite, cam.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
            }
        }

        public override void loadSprites(ImageStore store)
        {
            m_sprite = store.LoadStaticImage(getFileName());
        }

        /// <summary>
        /// This property hides the base PosX with new, so it only applies when assigned through a
        /// Projectile reference. It also moves start, so such a write resets the distance travelled
        /// to zero.
        /// </summary>
        public new float PosX
        {
            get { return base.PosX; }
            set
            {
                m_posX = value;
                start = value;
            }
        }
    }
}
