/*
 * Checks single rules on objects built directly: collision with a block and with a platform, the
 * tail's length limits and its meter, hits sent as messages, and the colour of the dead cat on
 * screen. Collision runs as one Physics pass followed by parseMessages on the cat. Hits are posted
 * with Message.sendMessage and take effect in the receiver's parseMessages. The meter and fading
 * tests draw through the shared game's graphics device and read the pixels back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace tailcat.Tests
{
    /// <summary>The rules the jobs rest on: collision sides, tail length and its meter, hits and the fading draw.</summary>
    public class RulesTests
    {
        /// <summary>
        /// Builds a 150 by 180 cat at the origin, then moves it to the given position.
        /// </summary>
        static Player NewCat(float x, float y)
        {
            Player cat = new Player(0, 0, 150, 180, "tailcat", "art\\tailcat_stand");
            cat.PosX = x;
            cat.PosY = y;
            return cat;
        }

        /// <summary>One collision pass of the game for the cat against the level's environment.</summary>
        static void Collide(Player cat, Level level)
        {
            Physics.checkEnvironmentCollisions(cat, null, level);
            cat.parseMessages();
        }

        [Fact]
        public void BlocksPushTheCatOutOnEverySideAndPlatformsOnlyHoldItFromAbove()
        {
            Level level = new Level("rules");
            // The block spans x 1000 to 1100 and, with y upward, runs from its top at 500 down to
            // 400.
            Block block = new Block(1000, 500, 100, 100, "block", "environment/block");
            level.addEnvironment(block);

            // The cat's right edge at 1055 overlaps the block's left side by 55, and it must end
            // left of 1000.
            Player cat = NewCat(905, 580);          // overlapping the left side
            Collide(cat, level);
            Assert.True(cat.PosX + cat.SizeX < block.PosX);

            cat = NewCat(1095, 580);                // the right side
            Collide(cat, level);
            Assert.True(cat.PosX > block.PosX + block.SizeX);

            // Sinking 5 units into the top while falling, the cat is lifted onto the block and
            // stands.
            cat = NewCat(1000, 500 + 167 - 5);      // standing into its top
            cat.VelY = -3;
            Collide(cat, level);
            Assert.Equal(PhysState.GROUND, cat.PhysState);
            Assert.InRange(cat.PosY - cat.SizeY, block.PosY - 1, block.PosY);

            // Rising with its top 5 units above the block's bottom, the cat is pushed below 400
            // and its upward speed is zeroed.
            cat = NewCat(1000, 400 + 5);            // jumping into its bottom
            cat.VelY = 20;
            Collide(cat, level);
            Assert.True(cat.PosY <= block.PosY - block.SizeY);
            Assert.Equal(0, cat.VelY);

            level = new Level("rules");
            Platform platform = new Platform(1000, 500, 256, 40, "platform", "environment/platform");
            level.addEnvironment(platform);
            // Falling 8 units into the platform's top at 500, the cat is caught and stands on it.
            cat = NewCat(1050, 500 + 167 - 8);      // falling onto it
            cat.VelY = -8;
            Collide(cat, level);
            Assert.Equal(PhysState.GROUND, cat.PhysState);
            Assert.InRange(cat.PosY - cat.SizeY, platform.PosY - 1, platform.PosY);

            // Rising with its top 20 units above the platform's top, the cat passes through
            // unmoved.
            cat = NewCat(1050, 500 + 20);           // jumping up through it
            cat.VelY = 30;
            Collide(cat, level);
            Assert.Equal(500 + 20, cat.PosY);
            Assert.NotEqual(PhysState.GROUND, cat.PhysState);
        }

        [Fact]
        public void TailStaysBetweenOneAndSeventySegmentsAndTheMeterShowsOneImagePerTen()
        {
            GraphicsDevice gd = Play.Game.GraphicsDevice;
            Player cat = NewCat(0, 0);
            SpriteBatch sb = new SpriteBatch(gd);
            // The meter is drawn into a 300 by 40 target, and its width is the count of
            // non-transparent pixels in row 20.
            RenderTarget2D target = new RenderTarget2D(gd, 300, 40);

            Func<int> meterWidth = () =>
            {
                gd.SetRenderTarget(target);
                gd.Clear(Color.Transparent);
                sb.Begin();
                TailMeter.Draw(cat, sb, null);
                sb.End();
                gd.SetRenderTarget(null);
                Color[] row = new Color[300];
                target.GetData(0, new Rectangle(0, 20, 300, 1), row, 0, 300);
                return Array.FindAll(row, c => c.A > 0).Length;
            };

            // Each image is 24 pixels wide, and there are segments divided by ten plus one images:
            // 40 segments give 5, 70 give 8 and 1 gives 1.
            Assert.Equal(40, cat.tail.Segments);
            Assert.Equal(5 * 24, meterWidth());
            // Five increases of 10 from 40 would reach 90, but the tail holds at 70.
            for (int i = 0; i < 5; i++) cat.tail.Increase(10);
            Assert.Equal(70, cat.tail.Segments);
            Assert.Equal(8 * 24, meterWidth());
            cat.tail.Decrease(100);
            Assert.Equal(1, cat.tail.Segments);
            Assert.Equal(24, meterWidth());
        }

        [Fact]
        public void OnlyASwingingTipHurtsAnEnemyAndOnlyALiveBulletHurtsTheCat()
        {
            Player cat = NewCat(0, 500);
            Enemy enemy = new Enemy(EnemyType.MONSTER, cat, 200, 300, 100, 100, "woorf", "enemies/woorf");
            // A tail touch with payload false leaves the enemy alive; with true, it knocks the
            // enemy out.
            Message.sendMessage(MessageID.TOUCHING_TAIL, false, cat, enemy);
            enemy.parseMessages();
            Assert.Equal(CharState.ALIVE, enemy.CharState);
            Message.sendMessage(MessageID.TOUCHING_TAIL, true, cat, enemy);
            enemy.parseMessages();
            Assert.Equal(CharState.KO, enemy.CharState);

            Projectile bullet = new Projectile(1600, 0, 500, 10, 10, "bullet", "enemies//bullet");
            // A bullet with collision off does no harm. With collision on, it costs 10 segments
            // and makes the cat invincible, so the next touch costs nothing.
            bullet.setCollisionOn(false);
            Message.sendMessage(MessageID.TOUCHING_PROJECTILE, null, bullet, cat);
            cat.parseMessages();
            Assert.Equal(40, cat.tail.Segments);
            bullet.setCollisionOn(true);
            Message.sendMessage(MessageID.TOUCHING_PROJECTILE, null, bullet, cat);
            cat.parseMessages();
            Assert.Equal(30, cat.tail.Segments);
            Assert.True(cat.isInvincible());
            Message.sendMessage(MessageID.TOUCHING_PROJECTILE, null, bullet, cat);
            cat.parseMessages();
            Assert.Equal(30, cat.tail.Segments);
        }

        [Fact]
        public void TheDeadCatIsDrawnFaded()
        {
            Play.StartLevel(0);
            Play.Frames(5);
            Player cat = Play.Cat;
            cat.tail.Decrease(100);
            // With one segment left, the bullet message kills the cat on the next tick and starts
            // the cutscene.
            Message.sendMessage(MessageID.TOUCHING_PROJECTILE, null, new Projectile(0, 0, 1, 1, "bullet", "enemies//bullet"), cat);
            Play.Frames(1);
            Assert.Equal("CUTSCENE", Play.State);

            Rectangle box = Play.Camera.GetCamTranslation(cat);
            Color[] pixel = new Color[1];
            // Reads the backbuffer pixel at the centre of the cat's on-screen rectangle after the
            // last draw.
            Play.Game.GraphicsDevice.GetBackBufferData(new Rectangle(box.Center.X, box.Center.Y, 1, 1), pixel, 0, 1);
            Assert.InRange(pixel[0].R, 40, 160);    // the cat's orange (242) at 100/255 over black
            // The shared game is left sixty ticks further on.
            Play.Frames(60);
        }
    }
}
