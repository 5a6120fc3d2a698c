/*
 * Drives enemy behaviour each frame through AI subclasses that hold one Enemy and steer it by
 * writing its velocity, facing and jump state. Walker turns around at the ends of a horizontal
 * range and when it hits environment from the side. Jumper makes a grounded enemy jump after a
 * random number of frames. Shooter fires one reusable bullet that lives in the level's shared
 * projectile list. Callers run update(player) once per frame.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace tailcat
{
    public abstract class AI
    {
        protected Enemy m_enemy; 
        /// <summary>
        /// Horizontal bounds read by Walker; reaching or passing either one reverses direction.
        /// </summary>
        protected float startRange;
        protected float endRange;
        public AI(Enemy enemy, float startRange, float endRange)
        {
            m_enemy = enemy; 
            this.startRange = startRange;
            this.endRange = endRange;
        }
        /// <summary>
        /// Centres the patrol on the enemy's body: with PosX 100, SizeX 40 and patrolSize 200 the
        /// range is 0 to 240.
        /// </summary>
        public AI(Enemy enemy, float patrolSize) : this(enemy, enemy.PosX - patrolSize / 2, enemy.PosX + enemy.SizeX + patrolSize / 2) { ; }
        /// <summary>
        /// An unbounded range, so in practice Walker turns only on environment contacts.
        /// </summary>
        public AI(Enemy enemy) : this(enemy, float.MinValue, float.MaxValue) { ; }

       public virtual void update(Player player)
       {
       }

    }

   public class Walker : AI
   {
       public Walker(Enemy enemy) : base(enemy) { ; }
       public Walker(Enemy enemy, float startRange, float endRange) : base(enemy, startRange, endRange) { ; }
       public Walker(Enemy enemy, float range) : base(enemy, range) { ; }

       public override void update(Player player)
       {
           base.update(player);
           // At or past either bound, the facing flag and the velocity sign flip together, so
           // direction and facing stay paired.
           if (m_enemy.PosX <= startRange || m_enemy.PosX >= endRange)
           {
               m_enemy.setFacingRight(!m_enemy.isFacingRight());
               m_enemy.VelX = -m_enemy.VelX;
           }
           // Messages are handled after the range test, so a side contact in the same frame sets
           // the final direction.
           doMessages();
       }
       protected void doMessages()
        {
            Message m = null;
            // Drains the whole queue each frame, skipping a null queue and null entries.
            while (m_enemy.AiMessages != null && m_enemy.AiMessages.Count != 0)
            {
                m = m_enemy.AiMessages.Dequeue();
                if (m!=null) doMessage(m);
            }
        }
        protected void doMessage(Message message)
        {
            MessageID mID = message.Id;
            if (mID != MessageID.TOUCHING_ENVIRONMENT) return;
            // Ignores contacts with no vertical overlap (allowing one unit), such as standing on a
            // platform, so only side hits turn the walker.
            if (message.Sender.PosY - message.Sender.SizeY >= m_enemy.PosY - 1 || m_enemy.PosY - m_enemy.SizeY >= message.Sender.PosY - 1) return;

            // An obstacle to the right sends the enemy toward negative X with the facing flag
            // true, the same pairing Shooter uses for bullet direction. Math.Abs keeps the speed
            // unchanged.
            if (message.Sender.PosX > m_enemy.PosX)
            {
                m_enemy.VelX = -Math.Abs(m_enemy.VelX);
                m_enemy.setFacingRight(true);
            }
            else
            {
                m_enemy.VelX = Math.Abs(m_enemy.VelX);
                m_enemy.setFacingRight(false);
            }
        }
   }

   public class Jumper : AI
   {
       public const int DEFAULT_MIN = 30;
       public const int DEFAULT_MAX = 50;

       private int frameCount;

       private int jumpMin;
       private int jumpMax;
       /// <summary>
       /// Random.Next(20, 80) gives 20 to 79, so the modulo below never divides by zero.
       /// </summary>
       private int jumpInt;
       /// <summary>
       /// Taken from jumpMin up to jumpMax - 1, so 30 to 49 by default; Random.Next throws if
       /// jumpMin exceeds jumpMax.
       /// </summary>
       private int jumpSize;
       private Random rnd;
       public Jumper(Enemy enemy, int jumpMin, int jumpMax) : base(enemy) 
       {
           this.jumpMin = jumpMin;
           this.jumpMax = jumpMax;
           rnd = new Random();
           getRandom();
       }
       public Jumper(Enemy enemy) : this(enemy, DEFAULT_MIN, DEFAULT_MAX) { ; }

       public override void update(Player player)
       {
           base.update(player);
           if (m_enemy.OnPlatform)
           {
               frameCount++;
           }
           // After a reset the counter reaches 1 on the first grounded frame, so with jumpInt 25
           // the jump fires on the 25th grounded frame. A KO enemy never jumps.
           if (frameCount % jumpInt == 0 && m_enemy.CharState != CharState.KO && m_enemy.OnPlatform)
           {
               m_enemy.VelY = jumpSize;
               m_enemy.PhysState = PhysState.JUMPING;
               // Clearing OnPlatform stops counting and jumping until the enemy is grounded again.
               m_enemy.OnPlatform = false;
               frameCount = 0;
               getRandom();

           }
       }

       public void getRandom()
       {
           jumpInt = rnd.Next(20, 80);
           jumpSize = rnd.Next(jumpMin, jumpMax);
       }

   }
   public class Shooter : AI
   {
       public const float BULLET_VEL = 20;
       /// <summary>
       /// Horizontal travel limit of 1600 units; at 20 per frame a shot flies 80 frames.
       /// </summary>
       public const float BULLET_DIST = 40 * 40;

        public Projectile bullet;
        private int shootInt;
        private int frameCount;
        private bool shooting;
        private float vel;
        public Shooter(Enemy enemy, int shootInt) : base(enemy) 
        {

            bullet = new Projectile(BULLET_DIST, (int)enemy.PosX, (int)enemy.PosY, 10, 10, "bullet", "enemies//bullet");

            bullet.setVisible(false);
            // Level.m_projectiles is static and replaced by each Level constructor, so a Level
            // must exist before any Shooter.
            Level.m_projectiles.AddLast(bullet);
            this.shootInt = shootInt;
        }
        public Shooter(Enemy enemy) : this(enemy, 80) { ; }

        public override void update(Player player)
        {
            base.update(player);
            if (m_enemy.CharState == CharState.EATEN)
            {
                Level.m_projectiles.Remove(bullet);
                return;
            }
            if (m_enemy.CharState != CharState.KO)
            {
                // While idle, the bullet rides with the enemy 25 units below PosY, shifted by
                // SizeX - 30 when facing is false.
                if (!shooting)
                {
                    bullet.PosX = m_enemy.PosX;
                    bullet.PosY = m_enemy.PosY - 25;
                    if (!m_enemy.isFacingRight())
                    {
                        bullet.PosX += m_enemy.SizeX - 30;
                    }
                }
                if (frameCount >= shootInt)
                {
                    shooting = true;
               
                    bullet.setVisible(true);
                    vel = (m_enemy.isFacingRight() ? -1 : 1) * BULLET_VEL;
                    frameCount = 0;
                }
                if (shooting)
                {
                    bullet.PosX += vel;
                }
                if (Math.Abs(bullet.PosX - m_enemy.PosX) >= BULLET_DIST)
                {
                    bullet.setVisible(false);
                    shooting = false;
                }
                // The cooldown counts only while no shot is in flight, or if the bullet is hidden
                // mid-flight.
                if (!bullet.isVisible() || !shooting) frameCount++;
            }
            else
            {
                bullet.setVisible(false);
                bullet.setCollisionOn(false);
            }
        }
   }
}
