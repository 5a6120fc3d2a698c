/*
 * Plays the cat's moves on the shipped levels: walking, jumping, landing on blocks and platforms,
 * pausing, whipping and eating. The distances can be checked exactly because each tick of
 * Play.Frames runs two updates and a walking cat moves Speed per update. Whip moves the target to
 * where the swinging tip will pass. It then drives the tail with the real mouse, placed relative
 * to the centre of the 1024 by 768 window.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tailcat.Tests
{
    /// <summary>The jobs in a level, played on the shipped levels through GameTailCat.</summary>
    public class PlayTests
    {
        const int GroundTop = Play.GroundTop;

        static Player Cat { get { return Play.Cat; } }

        /// <summary>
        /// Twenty ticks give a falling cat time to land; the assert fails if it is not on the
        /// ground by then.
        /// </summary>
        static void Settle()
        {
            Play.Frames(20);
            Assert.Equal(PhysState.GROUND, Cat.PhysState);
        }

        /// <summary>Swings the tail with the mouse so that its tip passes through the object.</summary>
        static void Whip(GameObject target)
        {
            // With force (60, 0), the target's centre goes 120 units right of the tip at the tip's
            // height, since PosY is the top edge. The mouse goes to x 752, which is 240 right of
            // the window centre.
            Vector2 tip = new Vector2(Cat.tail.tip.PosX, Cat.tail.tip.PosY);
            Vector2 force = new Vector2(60, 0);
            target.PosX = tip.X + 2 * force.X - target.SizeX / 2;
            target.PosY = tip.Y + 2 * force.Y + target.SizeY / 2;
            Mouse.SetPosition(512 + (int)(force.X * 4), 384);
            Play.Frames(1);
        }

        [Fact]
        public void J4_CatWalksJumpsLandsIsStoppedByBlocksAndPauses()
        {
            Play.StartLevel(0);
            Settle();
            // PosY minus the height is the cat's bottom, which must sit within 2 units of the
            // ground top.
            Assert.InRange(Cat.PosY - Cat.SizeY, GroundTop - 2, GroundTop);
            float x = Cat.PosX, camX = Play.Camera.pos_X, y = Cat.PosY;

            Play.Keys(Keys.D);
            Play.Frames(10);
            // Ten ticks of D make twenty updates, so the cat moves exactly 20 times Speed; five
            // ticks of Left then take back 10 times Speed.
            Assert.Equal(x + 10 * 2 * Cat.Speed, Cat.PosX);
            Assert.True(Play.Camera.pos_X > camX + 100);
            Play.Keys(Keys.Left);
            Play.Frames(5);
            Assert.Equal(x + 10 * 2 * Cat.Speed - 5 * 2 * Cat.Speed, Cat.PosX);
            Assert.False(Cat.isFacingRight());

            // Holding W for one tick starts the jump; five ticks later the cat is more than 200
            // units higher, and it settles back to within 1 of its start.
            Play.Keys(Keys.W);
            Play.Frames(1);
            Play.Keys();
            Play.Frames(5);
            Assert.True(Cat.PosY > y + 200);
            Assert.Equal(PhysState.JUMPING, Cat.PhysState);
            Settle();
            Assert.Equal(y, Cat.PosY, 1);

            // the block at X=1700 stops the cat from the left, and it can stand on top of it
            Play.PutCat(1500);
            Play.Keys(Keys.D);
            Play.Frames(20);
            Play.Keys();
            // The cat's right edge stops at the block between 1690 and 1701; dropped above the
            // block, the cat stands on its top near 200.
            Assert.InRange(Cat.PosX + Cat.SizeX, 1690, 1701);
            Cat.PosX = 1700;
            Cat.PosY = 500;
            Settle();
            Assert.InRange(Cat.PosY - Cat.SizeY, 198, 200);

            // While paused, five ticks of A leave x unchanged; after a second P, the same keys
            // move the cat left.
            Play.Press(Keys.P);
            Assert.True(Play.Get<bool>(Play.Game, "paused"));
            x = Cat.PosX;
            Play.Keys(Keys.A);
            Play.Frames(5);
            Assert.Equal(x, Cat.PosX);
            Play.Keys();
            Play.Press(Keys.P);
            Play.Keys(Keys.A);
            Play.Frames(5);
            Play.Keys();
            Assert.True(Cat.PosX < x);

            Play.Press(Keys.Escape);
            Assert.Equal("LEVELSELECT", Play.State);
        }

        [Fact]
        public void J4_CatLandsOnAPlatformFromAbove()
        {
            Play.StartLevel(1);
            // Picks the first platform of level 1 whose top is above the ground; the cat drops
            // onto it from 400 units above.
            Platform platform = Play.Find<Platform>(Play.Level.Environment, p => p.PosY > GroundTop);
            Cat.PosX = platform.PosX + 50;
            Cat.PosY = platform.PosY + 400;
            Settle();
            Assert.InRange(Cat.PosY - Cat.SizeY, platform.PosY - 2, platform.PosY);
        }

        [Fact]
        public void J5_SwingingTailKnocksOutEnemyBreaksDestructoBlockAndKnocksFruitDown()
        {
            Play.StartLevel(1);
            Play.PutCat(2400);
            Fruit fruit = Play.Find<Fruit>(Play.Level.Items);
            Whip(fruit);
            float y = fruit.PosY;
            Play.Frames(5);
            Assert.True(fruit.PosY < y - 20, "the fruit falls");

            Play.PutCat(3400);
            // The whip knocks the eskimyu out in the same tick, and the next tick pushes it right,
            // away from the cat.
            Enemy enemy = Play.Find<Enemy>(Play.Level.Enemies, e => e.Type == EnemyType.ESKIMYU);
            Whip(enemy);
            Assert.Equal(CharState.KO, enemy.CharState);
            float x = enemy.PosX;
            Play.Frames(1);
            Assert.True(enemy.PosX > x, "a knocked out enemy is pushed away by the whip");

            Play.PutCat(2700);
            DestructoBlock block = Play.Find<DestructoBlock>(Play.Level.Environment);
            Whip(block);
            // A whipped destructo block loses collision at once and is destroyed within 10 ticks.
            Assert.False(block.isCollisionOn());
            Play.Frames(10);
            Assert.True(block.isDestroyed());

        }

        [Fact]
        public void J6_EatingAKnockedOutEnemyOrAFruitGrowsTheTailBy10()
        {
            Play.StartLevel(0);
            Play.PutCat(150);
            Cat.tail.Decrease(100);
            int segments = Cat.tail.Segments;
            Enemy enemy = Play.Find<Enemy>(Play.Level.Enemies);
            // Hurt once and placed 150 units right of the cat, the enemy is eaten while Space is
            // held, adding 10 segments to the one left after the cut.
            enemy.hurt(1);
            enemy.PosX = Cat.PosX + 150;
            Play.Keys(Keys.Space);
            Play.Frames(3);
            Assert.NotEqual(Player.MOVESTATE.NONE, Cat.getMState());
            Play.Frames(30);
            Assert.Equal(CharState.EATEN, enemy.CharState);
            Assert.DoesNotContain(enemy, Play.Level.Enemies);
            Assert.Equal(segments + 10, Cat.tail.Segments);
            // No tail segment position may be NaN after the growth.
            Assert.DoesNotContain(Play.Get<List<Vector2>>(Cat.tail, "segments"), s => float.IsNaN(s.X));

            Play.Keys();
            Play.Frames(20);
            Fruit fruit = Play.Find<Fruit>(Play.Level.Items);
            fruit.PosX = Cat.PosX + 150;
            fruit.PosY = GroundTop + fruit.SizeY;
            Play.Keys(Keys.Space);
            Play.Frames(30);
            Play.Keys();
            Assert.True(fruit.isEaten());
            Assert.DoesNotContain(fruit, Play.Level.Items);
            // The fruit adds another 10 segments, for 20 over the one-segment start.
            Assert.Equal(segments + 20, Cat.tail.Segments);
        }
    }
}
