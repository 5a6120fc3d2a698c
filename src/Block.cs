/*
 * Draws a static, collidable scenery tile: its single texture is loaded by file name and stretched
 * over the draw box through the camera, mirrored when the object faces left. It has no per-frame
 * behaviour, so update is empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    public class Block : GameObject
    {
        /// <summary>
        /// Set by loadSprites and read by draw, so loadSprites must run before the first draw.
        /// </summary>
        protected Texture2D sprite;
        public Block(int startX, int startY, int sizeX, int sizeY, string name, string fileName)
            : base(startX, startY, sizeX, sizeY, name, fileName)
        {

        }
        public Block(int startX, int startY, int sizeX, int sizeY, string name, string fileName, 
            int collx, int colly, int collsizeX, int collsizeY)
            : base(startX, startY, sizeX, sizeY, name, fileName, collx, colly, collsizeX, collsizeY)
        {

        }

        /// <summary>
        /// Starts at the origin with zero draw and collision size; SetDrawSize changes only the
        /// draw size, so the collision size stays zero unless SizeX and SizeY are set.
        /// </summary>
        public Block(string name, string fileName)
            : base(0, 0, 0, 0, name, fileName)
        { }

        public override void update(GameTime gt)
        {
        }

        public override void draw(SpriteBatch sb, Camera cam, GameTime gt)
        {
            if (isFacingRight())
            {
                sb.Draw(sprite, cam.GetCamTranslation(this.getDrawX(), this.getDrawY(), this.getDrawWidth(), this.getDrawHeight()),
                    Color.White);
            }
            else
            {
                // Facing left uses the full Draw overload only to flip the texture horizontally;
                // no source rectangle, no rotation and a zero origin keep it otherwise the same as
                // the plain call.
                sb.Draw(sprite, cam.GetCamTranslation(this.getDrawX(), this.getDrawY(), this.getDrawWidth(), this.getDrawHeight()),
                    null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
            }
        }

        public override void loadSprites(ImageStore store)
        {
            this.sprite = store.LoadStaticImage(getFileName());
        }
    }
}
