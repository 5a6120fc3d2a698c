/*
 * A block that can be knocked out: destroyBlock turns its collision off at once, then update
 * counts the remaining fade time down by the elapsed game milliseconds and draw fades the sprite
 * to transparent in step. Until destroyBlock is called it behaves and draws exactly like a Block,
 * and isDestroyed turns true once the fade has run out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    public class DestructoBlock : Block
    {
        /// <summary>
        /// Fade length in milliseconds of game time.
        /// </summary>
        private const int maxTime = 300;
        bool destroyed;
        int timeLeft;

        public void destroyBlock()
        {
            destroyed = true;
            this.setCollisionOn(false);
        }
        /// <summary>
        /// Goes by the remaining time, not the flag, so it stays false during the fade and turns
        /// true only after 300 ms have passed since destroyBlock.
        /// </summary>
        public bool isDestroyed() { return timeLeft <= 0; }

        public override void update(GameTime gt)
        {
            if (destroyed)
            {
                timeLeft -= gt.ElapsedGameTime.Milliseconds;
                // Clamping at zero keeps the alpha computed in draw from going negative.
                if (timeLeft < 0)
                    timeLeft = 0;
            }
        }


        public DestructoBlock(int startX, int startY, int sizeX, int sizeY, string name, string fileName)
            : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            timeLeft = maxTime;
            destroyed = false;
        }
        public DestructoBlock(int startX, int startY, int sizeX, int sizeY, string name, string fileName,
            int collx, int colly, int collsizeX, int collsizeY)
            : base(startX, startY, sizeX, sizeY, name, fileName, collx, colly, collsizeX, collsizeY)
        {
            timeLeft = maxTime;
            destroyed = false;
        }

        public DestructoBlock(string name, string fileName)
            : base(0 , 0, 0, 0, name, fileName)
        { timeLeft = maxTime; destroyed = false; }

        public override void draw(SpriteBatch sb, Camera cam, GameTime gt)
        {
            if (destroyed)
            {
                if (isFacingRight())
                {
                    // Alpha scales with the remaining time in integer arithmetic: 150 ms left
                    // gives 150 * 255 / 300 = 127, about half opacity.
                    sb.Draw(sprite, cam.GetCamTranslation(this.getDrawX(), this.getDrawY(), this.getDrawWidth(), this.getDrawHeight()),
                        new Color(255, 255, 255, timeLeft * 255 / maxTime));
                }
                else
                {
                    sb.Draw(sprite, cam.GetCamTranslation(this.getDrawX(), this.getDrawY(), this.getDrawWidth(), this.getDrawHeight()),
                        null, new Color(255, 255, 255, timeLeft * 255 / maxTime), 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
                }
            }
            else
            {
                base.draw(sb, cam, gt);
            }
        }
    }
}
