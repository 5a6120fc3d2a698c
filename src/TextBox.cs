/*
 * Shows a text message. In the world it appears as a marker image, and when open it draws a
 * bordered panel with the text at fixed screen coordinates. The public isOpen flag is set from
 * outside: update turns it into the OPEN state, checkCollision closes the box once the player's
 * hit box no longer overlaps it, and draw chooses between marker and panel by state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace tailcat
{
    public class TextBox : GameEntity
    {
        public enum CHARSTATE { CLOSED, OPEN }
        public Boolean isOpen;
        private String words;
        private Texture2D corner, border, back;
        private SpriteFont sf;
        public CHARSTATE state;

        public TextBox(String words, Int32 startX, Int32 startY, Int32 sizeX, Int32 sizeY, String name, String fileName, SpriteFont sf) : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            this.words = words;
            this.sf = sf;
        }

        public void checkCollision(Player cat)
        {
            // This only closes the box; opening is left to whatever sets isOpen, and the state
            // becomes OPEN on the next update.
            if (!Physics.Intersects(cat.getRelHitBox(), this.getRelHitBox()))
            {
                this.isOpen = false;
                this.state = CHARSTATE.CLOSED;
            }
        }

        public override void update(GameTime gt)
        {
            if (this.isOpen)
            {
                this.state = CHARSTATE.OPEN;
            }
        }

        public override void loadSprites(ImageStore store)
        {
            corner = store.LoadStaticImage("items\\text corner");
            border = store.LoadStaticImage("items\\border");
            back = store.LoadStaticImage("items\\textback");
        }

        /// <summary>
        /// The panel uses 64-pixel tiles in screen coordinates, so it stays in place as the camera
        /// moves, while the marker is placed through the camera.
        /// </summary>
        public override void draw(SpriteBatch sb, Camera cam, GameTime gt)
        {
            switch (this.state)
            {
                case CHARSTATE.OPEN:
                    Int32 i, j;

                    sb.Draw(corner, cam.GetCamTranslation(this.PosX, this.PosY, this.SizeX, this.SizeY), Color.White);

                    // Draw top row
                    sb.Draw(corner, new Rectangle(0, 0, 64, 64), Color.White);
                    sb.Draw(corner, new Rectangle(960, 0, 64, 64), Color.White);
                    // Fourteen border tiles, at x 64 to 896, fill the gap between the corners at x
                    // 0 and 960.
                    for (i = 64; i <= 896; i += 64)
                    {
                        sb.Draw(border, new Rectangle(i, 0, 64, 64), Color.White);
                    }

                    // Draw bottom row
                    sb.Draw(border, new Rectangle(0, 128, 64, 64), null, Color.White, (float)(3 * Math.PI / 2), new Vector2(0, 0), SpriteEffects.None, 0);
                    sb.Draw(corner, new Rectangle(0, 128, 64, 64), Color.White);

                    for (j = 64; j <= 896; j += 64)
                    {
                        sb.Draw(border, new Rectangle(j, 128, 64, 64), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipVertically, 0);
                    }

                    sb.Draw(corner, new Rectangle(960, 128, 64, 64), Color.White);

                    // Rotating by π/2 about (1024, 64) places the tile at x 960–1024, y 64–128,
                    // the right edge of the middle row.
                    sb.Draw(border, new Rectangle(1024, 64, 64, 64), null, Color.White, (float)(Math.PI / 2), new Vector2(0, 0), SpriteEffects.None, 0);
                    sb.Draw(back, new Rectangle(64, 64, 896, 64), Color.White);
                    sb.DrawString(sf, words, new Vector2(64, 64), Color.Black);

                    break;
                // A closed box shows only the corner image at its world position.
                default:
                    sb.Draw(corner, cam.GetCamTranslation(this.PosX, this.PosY, this.SizeX, this.SizeY), Color.White);
                    break;
            }
        }
    }
}
