/*
 * Drives a flying enemy that patrols like its Walker base and now and then dives at the player
 * along a fixed dip before rising again. While a SwoopPath is active it moves the enemy, and the
 * base patrol is skipped until the path reports done. Gravity and collision stay off while the
 * enemy flies, and both come back on once it is knocked out so it falls.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace tailcat
{
    public class AirSwooper : Walker
    {
        private SwoopPath swoop;
        private int frameCount;
        private int swoopInt;

        public AirSwooper(Enemy enemy, float minRange, float maxRange, int swoopInt) : base(enemy, minRange, maxRange)
        {            
            init(swoopInt);
        }

        public AirSwooper(Enemy enemy, float patrolSize, int swoopInt)
            : base(enemy, patrolSize)
        {
            init(swoopInt);
        }

        /// <summary>
        /// Runs after the base constructor, so it overrides the gravity and collision flags the
        /// base left on, and it gives the enemy one hit.
        /// </summary>
        public void init(int swoopInt)
        {
            m_enemy.setGravityOn(false);
            m_enemy.setCollisionOn(false);
            this.swoopInt = swoopInt;
            m_enemy.hits = 1;
        }

        public AirSwooper(Enemy enemy, int swoopInt)
            : this(enemy, float.MaxValue,swoopInt) { }

        public AirSwooper(Enemy enemy, float patrolSize)
            :this(enemy, patrolSize, 200){}

        public AirSwooper(Enemy enemy)
            :this(enemy, float.MaxValue, 200){ }        

        public override void update(Player player)
        {
            if (swoop == null)
            {
                base.update(player);
            }

            if (m_enemy.isGravityOn() && m_enemy.CharState != CharState.KO)
            {
                m_enemy.setGravityOn(false);
                m_enemy.setCollisionOn(false);
            }


            if (m_enemy.CharState != CharState.KO)
            {                
                // A swoop needs swoopInt updates (200 by default), more than 500 between the enemy
                // and endRange, and more than 45 of height between it and the player. The counter
                // also runs during a swoop, so swoop time counts toward the next wait.
                if (frameCount >= swoopInt && swoop == null && (Math.Abs(endRange - m_enemy.PosX) > 500 && Math.Abs(m_enemy.PosY - player.PosY) > 45))
                {
                    swoop = new SwoopPath(player, m_enemy);
                    frameCount = 0;
                }
                if (swoop != null)
                {
                    if (!swoop.isDone())
                    {
                        swoop.update();
                    }
                    else
                    {
                        swoop = null;
                    }
                }
                frameCount += 1;
            }
            else if (m_enemy.CharState == CharState.KO) {                
                m_enemy.setGravityOn(true);
                m_enemy.setCollisionOn(true);
            }
        }
    }

    class SwoopPath
    {
        public const float SEGMENTS = 56;
        public const float WIDTH = 500f, MAX_HEIGHT = 400f;
        private Player m_player;
        private Enemy m_enemy;
        private bool m_done;
        private float xMove, yMove;
        private int frameCount;
        public SwoopPath(Player player, Enemy enemy)
        {
            m_player = player;
            m_enemy = enemy;
            float height = Math.Abs(player.PosY - enemy.PosY);
            height = Math.Min(MAX_HEIGHT, height);
            
            xMove = WIDTH / SEGMENTS;
            if (enemy.isFacingRight())
            {
                xMove = -xMove;
            }
            // The height is capped at 400. A 280 gap gives yMove -10 per frame and xMove about
            // 8.9, which is negated when the enemy faces right.
            yMove = -2 * height / SEGMENTS;
        }

        public void update()
        {
            if (frameCount == SEGMENTS)
            {
                m_done = true;
                return;
            }
            // At frame 28 the vertical step turns around. Frames 25 to 31 move the enemy only
            // sideways, which flattens the bottom of the dip.
            if (frameCount == SEGMENTS * .5)
            {
                yMove = -yMove;
            }
            m_enemy.PosX += xMove;
            if(frameCount > 31f || frameCount < 25f)
                m_enemy.PosY += yMove;
            frameCount += 1;
        }
        public bool isDone()
        {
            return m_done;
        }
    }
}
