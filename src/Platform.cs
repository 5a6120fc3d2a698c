/*
 * Draws a fixed sprite for a level object that does nothing on update. The sprite is set by
 * loadSprites, which must run before draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace tailcat
{
    public class Platform : GameObject
    {
        private Texture2D sprite;

        public Platform(int startX, int startY, int sizeX, int sizeY, string name, string fileName) : base(startX, startY, sizeX, sizeY, name, fileName)
        {
        }

        public Platform(int startX, int startY, int sizeX, int sizeY, string name, string fileName, int collx, int colly, int collsizeX, int collsizeY) : base(startX, startY, sizeX, sizeY, name, fileName, collx, colly, collsizeX, collsizeY) { }

        public Platform(string name, string fileName) : base(0, 0, 0, 0, name, fileName)
        {
        }

        public override void update(GameTime gt)
        {
        }

        public override void draw(SpriteBatch sb, Camera camera, GameTime gt)
        {
            // A platform not facing right is mirrored with FlipHorizontally inside the same camera
            // rectangle, so the image flips in place.
            if (isFacingRight())
            {
                sb.Draw(sprite, camera.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()), Color.White);
            }
            else
            {
                sb.Draw(sprite, camera.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
            }
        }

        /// <summary>
        /// The image is looked up by the file name given at construction.
        /// </summary>
        public override void loadSprites(ImageStore store)
        {
            sprite = store.LoadStaticImage(getFileName());
        }

    }
}
