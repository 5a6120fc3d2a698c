/*
 * Marks a level's finish point. It draws one static image, flipped horizontally when facing left,
 * and on each update it drains its message list so that a TOUCHING_PLAYER message tells the owning
 * Level it is finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace tailcat
{
    class Endpoint : GameObject
    {
        private Level m_level;
        private Texture2D sprite;

        public Endpoint(Level level, Int32 startX, Int32 startY, Int32 sizeX, Int32 sizeY, String name, String fileName) : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            m_level = level;
        }

        public override void draw(SpriteBatch sb, Camera camera, GameTime gt)
        {
            if (isFacingRight())
            {
                sb.Draw(sprite, camera.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()), Color.White);
            }
            else
            {
                sb.Draw(sprite, camera.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
            }
        }

        public override void loadSprites(ImageStore store)
        {
            // Goes through the ImageStore name cache, so endpoints sharing a file name share one
            // texture.
            sprite = store.LoadStaticImage(getFileName());
        }

        /// <summary>
        /// Takes messages from the front until the list is empty, so each message is handled once.
        /// Null entries are dropped and ids other than TOUCHING_PLAYER are ignored.
        /// </summary>
        public override void update(GameTime gt)
        {
            while (getMessages().Count > 0)
            {
                Message m = getMessages()[0];
                getMessages().RemoveAt(0);
                if (m != null)
                {
                    switch (m.Id)
                    {
                        case MessageID.TOUCHING_PLAYER:
                            m_level.SetFinished();
                            break;
                    }
                }
            }
        }
    }
}
