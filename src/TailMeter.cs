/*
 * Draws an on-screen gauge of the player's tail length, choosing one of eight loaded images by
 * segment count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace tailcat
{
    public static class TailMeter
    {
        private const Int32 tailMeterSegs = 8;
        private static Texture2D[] tailMeter;

        public static void LoadSprites(ImageStore imgStore)
        {
            tailMeter = new Texture2D[tailMeterSegs];
            for (Int32 i = 0; i < tailMeter.Length; i++)
            {
                tailMeter[i] = imgStore.LoadStaticImage("tailmeter//" + (i + 1));
            }
        }

        public static void Draw(Player cat, SpriteBatch sb, GameTime gameTime)
        {
            // The image index is Segments divided by ten, rounded down: 35 segments select index
            // 3, which holds tailmeter//4. It is drawn at screen point (10, 10) with no camera
            // offset.
            int currentSeg = cat.tail.Segments;
            sb.Draw(tailMeter[currentSeg / 10], new Vector2(10), Color.White);    
        }
    }
}
