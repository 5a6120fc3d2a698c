/*
 * Plays the shipped levels in the one game that Play keeps for the whole run, to check how enemies
 * move and hit, how signs open, how a level ends and how the cat dies. Each test starts with
 * StartLevel, which replaces whatever an earlier test left with a fresh level. Objects are moved
 * by setting their positions directly. Time advances in ticks of Play.Frames, and the asserts read
 * positions, states and private fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tailcat.Tests
{
    /// <summary>The critters, the signs, the end of a level and the death of the cat, in the shipped levels.</summary>
    public class EnemyTests
    {
        /// <summary>
        /// PosY is an object's top edge and y grows upward, so anything standing on the ground has
        /// PosY equal to GroundTop plus its height.
        /// </summary>
        const int GroundTop = Play.GroundTop;

        static Player Cat { get { return Play.Cat; } }

        static Enemy Find(EnemyType type)
        {
            return Play.Find<Enemy>(Play.Level.Enemies, e => e.Type == type);
        }

        /// <summary>
        /// Steps one tick at a time and stops early once the state is reached; it fails if the
        /// budget runs out first.
        /// </summary>
        static void WaitFor(string state, int frames)
        {
            for (int i = 0; i < frames && Play.State != state; i++) Play.Frames();
            Assert.Equal(state, Play.State);
        }

        [Fact]
        public void J7_EachOfTheTwelveEnemiesMovesByItsAI()
        {
            // Level 1 must hold an enemy of every type; otherwise Find returns null and the assert
            // fails.
            foreach (EnemyType type in Enum.GetValues(typeof(EnemyType)))
            {
                Play.StartLevel(1);
                Enemy enemy = Find(type);
                Assert.NotNull(enemy);
                // The cat starts 700 units left of the enemy, and the huge invulnerability count
                // keeps any contact during the 150 ticks from hurting it.
                Play.PutCat(enemy.PosX - 700);
                Play.Set(Cat, "invulframes", 100000);
                Play.Frames(10);
                // With y upward, Math.Max on PosY tracks the highest point and Math.Min tracks the
                // lowest.
                float y = enemy.PosY, top = y, bottom = y, left = enemy.PosX, right = left;
                Projectile bullet = type == EnemyType.PENGI ? Play.Find<Projectile>(Level.m_projectiles) : null;
                bool shot = false;
                for (int i = 0; i < 140; i++)
                {
                    Play.Frames();
                    left = Math.Min(left, enemy.PosX);
                    right = Math.Max(right, enemy.PosX);
                    top = Math.Max(top, enemy.PosY);
                    bottom = Math.Min(bottom, enemy.PosY);
                    // The pengi's shot counts once the level's first projectile is visible and
                    // more than 100 units from the pengi.
                    shot |= bullet != null && bullet.isVisible() && Math.Abs(bullet.PosX - enemy.PosX) > 100;
                }
                Assert.True(right - left > 50, type + " walks");
                Assert.NotNull(Play.Get<Animation[]>(enemy, "animations")[(int)(enemy.VelX == 0 ? AnimState.STANDING : AnimState.MOVING)]);
                // The hopping types must rise more than 20 above their start, and the baygull must
                // dip more than 50 below it.
                if (type == EnemyType.MURNNY || type == EnemyType.BLANKY || type == EnemyType.QOING)
                    Assert.True(top > y + 20, type + " hops");
                if (type == EnemyType.BAYGULL)
                    Assert.True(bottom < y - 50, "the baygull swoops at the cat");
                if (type == EnemyType.PENGI)
                    Assert.True(shot, "the pengi shoots a bullet");
            }

            // A walker moving right with its right edge 5 units short of x 7100 must be moving
            // left within 5 ticks.
            Play.StartLevel(1);
            Enemy woorf = Find(EnemyType.MONSTER);
            Play.PutCat(6400);
            woorf.PosX = 7100 - woorf.SizeX - 5;
            woorf.VelX = Enemy.DEFAULT_VEL;
            Play.Frames(5);
            Assert.True(woorf.VelX < 0, "a walker turns at a wall");
        }

        [Fact]
        public void J7_ASideHitCostsTenSegmentsAndALandingKnocksTheEnemyOut()
        {
            Play.StartLevel(0);
            Play.PutCat(150);
            Enemy enemy = Find(EnemyType.MONSTER);
            int segments = Cat.tail.Segments;
            // The enemy overlaps the cat's right side by 10 units on the ground, which counts as a
            // side hit.
            enemy.PosX = Cat.PosX + Cat.SizeX - 10;
            enemy.PosY = GroundTop + enemy.SizeY;
            Play.Frames();
            Assert.Equal(segments - 10, Cat.tail.Segments);
            Assert.True(Cat.isInvincible());
            // A second touch inside the invulnerable window costs nothing more.
            enemy.PosX = Cat.PosX + Cat.SizeX - 10;
            Play.Frames(3);
            Assert.Equal(segments - 10, Cat.tail.Segments);

            Play.Set(Cat, "invulframes", 0);
            enemy.PosX = Cat.PosX;
            // With invulnerability cleared, the cat starts 20 units above the enemy's top and
            // falls, so only the landing decides the outcome.
            Cat.PosY = enemy.PosY + Cat.SizeY + 20;
            Cat.VelY = -10;
            Play.Frames(3);
            Assert.Equal(CharState.KO, enemy.CharState);
            Assert.True(Cat.VelY > 0, "the cat bounces off");
            Assert.Equal(segments - 10, Cat.tail.Segments);

            // Forty ticks later, the knocked-out enemy touching the cat's side still takes no
            // segments.
            Play.Frames(40);
            enemy.PosX = Cat.PosX + Cat.SizeX - 10;
            Play.Frames(2);
            Assert.Equal(segments - 10, Cat.tail.Segments);
        }

        [Fact]
        public void J8_ASignOpensItsBannerWhileTheCatTouchesIt()
        {
            Play.StartLevel(0);
            Play.PutCat(150);
            TextBox sign = Play.Find<TextBox>(Play.Level.Items);
            Assert.Equal(TextBox.CHARSTATE.CLOSED, sign.state);
            for (int i = 0; i < 2; i++)
            {
                // Two direct 20 ms level updates with no key held leave the banner shut.
                Play.Game.LevelUpdate(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20)));
                Assert.False(sign.isOpen);
            }
            Play.Keys(Keys.D);
            Play.Frames(10);
            Assert.Equal(TextBox.CHARSTATE.OPEN, sign.state);
            // After twenty more ticks of walking and one tick with no key, the sign is closed
            // again.
            Play.Frames(20);
            Play.Keys();
            Play.Frames();
            Assert.Equal(TextBox.CHARSTATE.CLOSED, sign.state);
        }

        [Fact]
        public void J9_TouchingTheEndpointRunsTheCatOffToLevelSelect()
        {
            Play.StartLevel(0);
            Play.PutCat(2100);
            Play.Keys(Keys.D);
            WaitFor("CUTSCENE", 20);
            Play.Keys();
            // With no key held, the cat keeps moving right during the cutscene, and then the game
            // returns to level select.
            float x = Cat.PosX;
            Play.Frames();
            Assert.True(Cat.PosX > x);
            WaitFor("LEVELSELECT", 100);
        }

        [Fact]
        public void J10_AHitWithAOneSegmentTailOrAFallOffTheWorldKillsTheCat()
        {
            Play.StartLevel(0);
            Play.PutCat(150);
            // Decrease stops at one segment, so cutting 100 leaves exactly 1.
            Cat.tail.Decrease(100);
            Assert.Equal(1, Cat.tail.Segments);
            Enemy enemy = Find(EnemyType.MONSTER);
            enemy.PosX = Cat.PosX + Cat.SizeX - 10;
            enemy.PosY = GroundTop + enemy.SizeY;
            Play.Frames();
            Assert.True(Cat.isDead());
            Assert.Equal("CUTSCENE", Play.State);
            // During the death cutscene PosY grows, so the body rises.
            float y = Cat.PosY;
            Play.Frames();
            Assert.True(Cat.PosY > y, "the dead cat rises");
            WaitFor("LEVELSELECT", 100);

            Play.StartLevel(0);
            Assert.False(Cat.isDead());
            // Placed at x 3300 with no key held and no enemy moved, the cat dies within 60 ticks.
            Play.PutCat(3300);
            WaitFor("CUTSCENE", 60);
            Assert.True(Cat.isDead());
            WaitFor("LEVELSELECT", 100);
        }
    }
}
